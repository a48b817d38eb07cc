/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using ClinicalGuidelines.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ClinicalGuidelines.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubConditionLanding : ContentPage
    {
        public SubConditionLanding()
        {
            // Builds the page's XAML-defined controls, which exist only after this call.
            InitializeComponent();
        }
    }
}
