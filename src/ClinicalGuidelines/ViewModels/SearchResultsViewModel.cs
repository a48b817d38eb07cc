/*
 * Shows search results for the SearchTerm route query, grouped under headers derived from each
 * result's Name path. ApplyQueryAttributes decodes the term, sets the title and builds the groups
 * once; this page does not listen for store changes. Tapping a result passes it to
 * NavigationHelper as a Content item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ClinicalGuidelines.Data;
using ClinicalGuidelines.Models.FirebaseModels;
using Xamarin.Forms;
using static ClinicalGuidelines.Views.SectionDisplayPage;

namespace ClinicalGuidelines.ViewModels
{
    public class SearchResultsViewModel : BaseViewModel, IQueryAttributable
    {
        private ObservableCollection<ResultsGroup> _results = new ObservableCollection<ResultsGroup>();
        private string _queryParameter;
        private string _pageTitle;
        private bool _showNoResultsMsg;

        #region Constructor
        public SearchResultsViewModel()
        {
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            _queryParameter = System.Web.HttpUtility.UrlDecode(query["SearchTerm"]);
            PageTitle = "Search - " + _queryParameter;
            LoadSearchResults();
        }
        #endregion

        #region Observables
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                _pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public bool ShowNoResultsMsg
        {
            get { return _showNoResultsMsg; }
            set
            {
                _showNoResultsMsg = value;
                OnPropertyChanged(nameof(ShowNoResultsMsg));
            }
        }

        public ObservableCollection<ResultsGroup> Results
        {
            get { return _results; }
            set
            {
                _results = value;
                OnPropertyChanged(nameof(Results));
            }
        }
        #endregion

        #region Commands
        public ICommand ViewResult => new Command<ItemTappedEventArgs>(async (arg) =>
        {
            await NavigationHelper.NavigateToDisplayObjectAsync((Content)arg.Item);
        });
        #endregion

        #region Methods
        private void LoadSearchResults()
        {
            // Results is emptied first and then refilled from a separate grouping list, keeping
            // the order SearchQueryHelper returned.
            Results.Clear();
            var searchResultGrouping = new ObservableCollection<ResultsGroup>();

            var results = SearchQueryHelper.GetBasicResults(_queryParameter);
            ResultsGroup resultGroup = new ResultsGroup();

            string lastGroupingHeader = "";
            foreach (var result in results)
            {
                var splitName = result.Name?.Split('>');
                // The title joins the first two '>' parts of Name with the GroupingHeader. For
                // example, Name "Adult > Cardiac > Chest pain" with header "Treatment" gives
                // "Adult Cardiac - Treatment". A null Name, or one without '>', gives an empty
                // title.
                var groupingTitle = (splitName != null && splitName.Count() > 1) ? $"{splitName[0].Trim()} {splitName[1].Trim()} - {result.GroupingHeader}" : string.Empty;
                // Results are not sorted here, so only consecutive results with the same title
                // (ignoring case) share a group. A title that reappears later starts a new group.
                if (lastGroupingHeader.ToLower() != groupingTitle.ToLower())
                {
                    resultGroup = new ResultsGroup() { GroupTitle = groupingTitle };
                    searchResultGrouping.Add(resultGroup);
                    lastGroupingHeader = groupingTitle;
                }
                resultGroup.Add(result);
            }

            foreach (var resultsGroup in searchResultGrouping)
            {
                Results.Add(resultsGroup);
            }

            // The flag is true exactly when Results holds no group.
            if (Results.Count == 0)
            {
                ShowNoResultsMsg = true;
            }
            else
            {
                ShowNoResultsMsg = false;
            }
        }
        #endregion
    }

    public class ResultsGroup : ObservableCollection<Content>
    {
        public string GroupTitle { get; set; }
    }
}
