/*
 * Lists the items of one sub-condition section, chosen by the SubCondition route query, as a flat
 * list. ApplyQueryAttributes stores the decoded id in _currentQuery and loads it. A change in any
 * of the Sections, Content, MediaReferences or Calculators collections of App.FirestoreDB reloads
 * the same id.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ClinicalGuidelines.ViewModels
{
    public class SubConditionLandingViewModel : BaseViewModel, IQueryAttributable
    {
        private ObservableCollection<DisplayObject> _selectionItems = new ObservableCollection<DisplayObject>();
        private string _currentQuery;
        private string _pageTitle;
        private string _pageSubTitle;

        #region Constructor

        public SubConditionLandingViewModel()
        {
            // Each handler is removed before being added, so this instance subscribes at most once
            // per collection; one shared handler serves all four.
            App.FirestoreDB.Sections.CollectionChanged -= DisplayObjects_CollectionChanged;
            App.FirestoreDB.Content.CollectionChanged -= DisplayObjects_CollectionChanged;
            App.FirestoreDB.MediaReferences.CollectionChanged -= DisplayObjects_CollectionChanged;
            App.FirestoreDB.Calculators.CollectionChanged -= DisplayObjects_CollectionChanged;

            App.FirestoreDB.Sections.CollectionChanged += DisplayObjects_CollectionChanged;
            App.FirestoreDB.Content.CollectionChanged += DisplayObjects_CollectionChanged;
            App.FirestoreDB.MediaReferences.CollectionChanged += DisplayObjects_CollectionChanged;
            App.FirestoreDB.Calculators.CollectionChanged += DisplayObjects_CollectionChanged;
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            var subCondition = System.Web.HttpUtility.UrlDecode(query["SubCondition"]);
            _currentQuery = subCondition;
            LoadSubCondition(subCondition);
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

        public string PageSubTitle
        {
            get { return _pageSubTitle; }
            set
            {
                _pageSubTitle = value;
                OnPropertyChanged(nameof(PageSubTitle));
            }
        }

        /// <summary>
        /// SelectionItems is cleared and refilled in place, so the bound collection instance stays
        /// the same.
        /// </summary>
        public ObservableCollection<DisplayObject> SelectionItems
        {
            get { return _selectionItems; }
            set
            {
                _selectionItems = value;
                OnPropertyChanged(nameof(SelectionItems));
            }
        }
        #endregion

        #region Methods
        private void LoadSubCondition(string conditionId)
        {
            var condition = App.FirestoreDB.Sections.Where(x => x.Id == conditionId).FirstOrDefault();

            if (condition != null)
            {
                PageTitle = condition.Title;
                PageSubTitle = condition.SubTitle;
            }

            // The list is cleared even when the section is missing, so an unknown id shows an
            // empty list under the previous title and subtitle.
            SelectionItems.Clear();
            if (condition == null)
                return;

            // Items follow ObjectReferences order without grouping, and references that resolve to
            // null are dropped.
            foreach (var objectReference in condition.ObjectReferences)
            {
                var displayObject = App.FirestoreDB.FindObjectByReferenceId(objectReference);
                if (displayObject != null)
                {
                    SelectionItems.Add(displayObject);
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Reloads the last applied id on any change, whichever collection raised it.
        /// </summary>
        private void DisplayObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadSubCondition(_currentQuery);
        }
        #endregion
    }
}
