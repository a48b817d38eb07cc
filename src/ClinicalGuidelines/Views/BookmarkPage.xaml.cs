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

        protected override void OnAppearing()
        {
#pragma warning disable CS8604 // BindingContext
            BookmarkPageViewModel BookmarkPageVM = (BookmarkPageViewModel)BindingContext;
#pragma warning restore CS8604
            BookmarkPageVM.SetPageDisplay();
        }
    }
}
