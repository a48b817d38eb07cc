/*
 * Pairs with XAML markup to form one Xamarin.Forms page class.
 */
using ClinicalGuidelines.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ClinicalGuidelines.Views
{
    public partial class CalculatorDisplayPage : ContentPage
    {
        public CalculatorDisplayPage()
        {
            // Builds the controls declared in the page's markup.
            InitializeComponent();
        }
    }
}
