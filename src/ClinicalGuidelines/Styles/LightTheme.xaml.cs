/*
 * Code-behind for the light theme resource dictionary, loading its compiled XAML resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ClinicalGuidelines.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
