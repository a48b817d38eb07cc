/*
 * A Xamarin.Forms page whose list drops its selection as soon as any row is picked.
 */
using Xamarin.Forms;

namespace ClinicalGuidelines.Views
{
    public partial class SubConditionSelection : ContentPage
    {
        public SubConditionSelection()
        {
            InitializeComponent();
        }

        private void lvSubConditions_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same row be selected again later.
            lvSubConditions.SelectedItem = null;
        }
    }
}
