/*
 * Runs a search from the bar's text by navigating to the search results route with the term
 * URL-encoded into its query.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ClinicalGuidelines.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSearchBar : ContentView
    {
        public CustomSearchBar()
        {
            InitializeComponent();
        }

        private async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            // Empty or whitespace-only text does not navigate. Otherwise "chest pain" is sent as
            // SearchTerm=chest+pain.
            if (!string.IsNullOrWhiteSpace(this.searchBarControl.Text))
            {
                await Data.NavigationHelper.NavigateToSectionAsync($"searchresults?SearchTerm={System.Web.HttpUtility.UrlEncode(this.searchBarControl.Text)}");
            }
        }
    }
}
