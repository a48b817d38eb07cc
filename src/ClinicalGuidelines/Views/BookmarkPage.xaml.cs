/*
 * Code-behind that asks its bound view model to recheck the display each time the page appears.
 */
using ClinicalGuidelines.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ClinicalGuidelines.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarkPage : ContentPage
    {
        public BookmarkPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The BindingContext must be a BookmarkPageViewModel, or the cast or the call fails.
        /// </summary>
        protected override void OnAppearing()
        {
            ((BookmarkPageViewModel)BindingContext).SetPageDisplay();
        }
    }
}
