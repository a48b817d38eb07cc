/*
 * Defines a Xamarin.Forms page whose controls are declared in XAML.
 */
using Xamarin.Forms;

namespace ClinicalGuidelines.Views
{
    public partial class SectionDisplayPage : ContentPage
    {
        public SectionDisplayPage()
        {
            // Builds the XAML-declared controls; they are unset until this runs.
            InitializeComponent();
        }
    }
}
