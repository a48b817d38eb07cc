/*
 * Backs a Xamarin.Forms content page whose layout is declared in XAML.
 */
using ClinicalGuidelines.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ClinicalGuidelines.Views
{
    public partial class BaseConditionSelection : ContentPage
    {
        public BaseConditionSelection()
        {
            // Loads the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
