/*
 * Sets up the application: applies the light theme, fetches the registered auth and Firestore
 * services into static properties that the rest of the code reads through App, maps route names to
 * page types for Shell navigation, and finally shows MainPage.
 */
using ClinicalGuidelines.Interfaces;
using ClinicalGuidelines.Styles;
using ClinicalGuidelines.Views;
using Xamarin.Forms;

namespace ClinicalGuidelines
{
    public class App : Application
    {
        public static IFirebaseAuth FirebaseAuth { get; set; }

        public static IFirestoreDB FirestoreDB { get; set; }

        public App()
        {
            Resources = new LightTheme();

            // FirebaseAuth is fetched first because DependencyService builds FirestoreDB on this
            // Get, and FirestoreDB's constructor reads App.FirebaseAuth.
            FirebaseAuth = DependencyService.Get<IFirebaseAuth>();
            FirestoreDB = DependencyService.Get<IFirestoreDB>();

            Routing.RegisterRoute("account", typeof(LoginPage));
            Routing.RegisterRoute("subconditionlist", typeof(SubConditionSelection));
            Routing.RegisterRoute("subconditionlanding", typeof(SubConditionLanding));
            Routing.RegisterRoute("searchresults", typeof(SearchResultsPage));
            Routing.RegisterRoute("sectiondisplay", typeof(SectionDisplayPage));
            Routing.RegisterRoute("contentdisplay", typeof(ContentDisplayPage));
            Routing.RegisterRoute("calculatordisplay", typeof(CalculatorDisplayPage));

            MainPage = new MainPage();
        }
    }
}
