/*
 * Shows the members of one section, chosen by the SectionId route query, as headed groups.
 * ApplyQueryAttributes saves the decoded id in _queryParameter and loads it, and any later change
 * to App.FirestoreDB.Sections reloads the same id. Each reference in the section is resolved
 * through FindObjectByReferenceId, and tapping an item navigates to it.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using static ClinicalGuidelines.Views.SectionDisplayPage;
using ClinicalGuidelines.Data;

namespace ClinicalGuidelines.ViewModels
{
    public class SectionDisplayViewModel : BaseViewModel, IQueryAttributable
    {
        private ObservableCollection<SectionGrouping> _selectionItems = new ObservableCollection<SectionGrouping>();
        private string _pageTitle;
        private string _pageSubTitle;
        private string _queryParameter;

        #region Constructor
        public SectionDisplayViewModel()
        {
            // Unsubscribing first keeps this instance's handler attached only once.
            App.FirestoreDB.Sections.CollectionChanged -= Sections_CollectionChanged;
            App.FirestoreDB.Sections.CollectionChanged += Sections_CollectionChanged;
        }

        private void Sections_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadSectionContents(_queryParameter);
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            var sectionId = System.Web.HttpUtility.UrlDecode(query["SectionId"]);
            _queryParameter = sectionId;
            LoadSectionContents(sectionId);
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

        public ObservableCollection<SectionGrouping> SelectionItems
        {
            get { return _selectionItems; }
            set
            {
                _selectionItems = value;
                OnPropertyChanged(nameof(SelectionItems));
            }
        }

        #endregion

        #region Commands
        public ICommand ViewSelected => new Command<ItemTappedEventArgs>(async (obj) =>
        {
            await NavigationHelper.NavigateToDisplayObjectAsync((DisplayObject)obj.Item);
        });
        #endregion

        #region Methods
        private void LoadSectionContents(string sectionId)
        {
            var section = App.FirestoreDB.Sections.Where(x => x.Id == sectionId).FirstOrDefault();
            // An unknown id leaves the title, subtitle and items as they were.
            if (section != null)
            {
                PageTitle = section.Title;
                PageSubTitle = section.SubTitle;
                SelectionItems.Clear();

                // Groups are collected in a plain list and copied into SelectionItems only after
                // all references are resolved.
                var selectionGrouping = new List<SectionGrouping>();

                var sectionGroup = new SectionGrouping();
                var lastGroupingHeader = string.Empty;
                // Items keep ObjectReferences order, and references that resolve to nothing are
                // skipped.
                foreach (var objReference in section.ObjectReferences)
                {
                    var obj = App.FirestoreDB.FindObjectByReferenceId(objReference);
                    if (obj != null)
                    {
                        // The Count check makes the first object always open a group, even when
                        // its header is empty. Headers are compared case-sensitively and only
                        // against the previous one, so headers A, A, B, A yield groups A (2
                        // items), B (1) and A (1).
                        if (selectionGrouping.Count == 0 || lastGroupingHeader != obj.GroupingHeader)
                        {
                            sectionGroup = new SectionGrouping() { GroupTitle = obj.GroupingHeader };

                            lastGroupingHeader = obj.GroupingHeader;
                            selectionGrouping.Add(sectionGroup);
                        }
                        sectionGroup.Add(obj);
                    }
                }

                foreach (var section_Group in selectionGrouping)
                {
                    SelectionItems.Add(section_Group);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// This group type derives from List, so adding items to a group already in SelectionItems
    /// raises no change notice. Groups are therefore filled before they are added.
    /// </summary>
    public class SectionGrouping : List<DisplayObject>
    {
        public string GroupTitle { get; set; }
    }
}
