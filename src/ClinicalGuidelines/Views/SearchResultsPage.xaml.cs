/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds its XAML-declared layout.
 */
using ClinicalGuidelines.ViewModels;
using Xamarin.Forms;

namespace ClinicalGuidelines.Views
{
    public partial class SearchResultsPage : ContentPage
    {
        public SearchResultsPage()
        {
            // Creates the XAML-declared controls, which must exist before any named element is
            // used.
            InitializeComponent();
        }
    }
}
