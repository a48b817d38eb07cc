/*
 * Backs the page that lists the children of one section, grouped by heading. Shell navigation
 * supplies the section id through ApplyQueryAttributes, which remembers it and builds the groups
 * from the shared App.FirestoreDB collections. Because the constructor subscribes to changes in
 * the section, content, media and calculator collections, any update there rebuilds the list for
 * the remembered id. Selecting an item routes sections to the subcondition landing page and
 * everything else to NavigationHelper.
 */
using ClinicalGuidelines.Data;
using ClinicalGuidelines.Models;
using ClinicalGuidelines.Models.FirebaseModels;
using ClinicalGuidelines.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace ClinicalGuidelines.ViewModels
{
    public class SubConditionSelectionViewModel : BaseViewModel, IQueryAttributable
    {
        private ObservableCollection<SubConditionGroup> _subSections = new ObservableCollection<SubConditionGroup>();

        public Section BaseCondition { get; private set; }

        /// <summary>
        /// Section id from the latest navigation, reused whenever the shared collections change.
        /// </summary>
        private string _currentQuery;

        public SubConditionSelectionViewModel()
        {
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
            // The id arrives URL-encoded as a query value, so it is decoded before the lookup.
            string baseCondition = System.Web.HttpUtility.UrlDecode(query["BaseCondition"]);

            _currentQuery = baseCondition;

            LoadSectionSubConditions(baseCondition);
        }

        string _pageTitle;

        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                _pageTitle = value;
                OnPropertyChanged();
            }
        }

        string _pageSubTitle;

        public string PageSubTitle
        {
            get => _pageSubTitle;
            set
            {
                _pageSubTitle = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<SubConditionGroup> SubSections
        {
            get => _subSections;
            set
            {
                _subSections = value;
                OnPropertyChanged();
            }
        }

        void LoadSectionSubConditions(string conditionId)
        {
            Section target = App.FirestoreDB.Sections.Where(x => x.Id == conditionId).FirstOrDefault();

            if (target != null)
            {
                PageTitle = target.Title;
                PageSubTitle = target.SubTitle;

                // The bound collection is cleared and refilled rather than replaced, so the view
                // keeps observing the same instance.
                SubSections.Clear();

                List<SubConditionGroup> subSectionList = new List<SubConditionGroup>();

                SubConditionGroup currentGroup = new SubConditionGroup();

                string currentHeader = string.Empty;

                // References that resolve to no object are skipped. A new group starts on the
                // first item and whenever the heading differs from the previous item's, so
                // headings A, A, B, A give three groups: A with two items, then B, then A again.
                foreach (var reference in target.ObjectReferences)
                {
                    DisplayObject current = App.FirestoreDB.FindObjectByReferenceId(reference);

                    if (current == null)
                    {
                        continue;
                    }

                    if(subSectionList.Count == 0 || currentHeader != current.GroupingHeader)
                    {
                        // A null heading is shown as an empty title, but for grouping it still
                        // differs from an empty string.
                        currentGroup = new SubConditionGroup { GroupTitle = current.GroupingHeader ?? "" };
                        subSectionList.Add(currentGroup);
                        currentHeader = current.GroupingHeader;
                    }

                    currentGroup.Add(current);
                }

                foreach (SubConditionGroup subCondition in subSectionList)
                {
                    SubSections.Add(subCondition);
                }
            }
            else
            {
                // An unknown id leaves the page title and the existing groups untouched.
                Console.WriteLine($"### FAILED TO LOAD SECTION SUBCONDITIONS! ###");
            }
        }

        void DisplayObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadSectionSubConditions(_currentQuery);
        }

		/// <summary>
		/// A new Command is built on each read of this property. SelectedItem is cast directly to
		/// DisplayObject, so the list must hold only DisplayObject items.
		/// </summary>
		public ICommand ViewSubConditionLanding => new Command<SelectedItemChangedEventArgs>(async (args) => 
        {
            if(args.SelectedItem != null)
            {
                DisplayObject displayObj = (DisplayObject)args.SelectedItem;

                if (displayObj.Type == ObjectType.Section)
                {
                    Section target = App.FirestoreDB.Sections.Where(x => x.Id == displayObj.Id).FirstOrDefault();

                    if (target != null)
                    {
                        // Navigation happens only if the id is present in the shared section list,
                        // and the id is passed as the SubCondition query value.
                        await Shell.Current.GoToAsync($"//home/subconditionlist/subconditionlanding?SubCondition={target.Id}");
                    }
                }
                else
                {
                    await NavigationHelper.NavigateToDisplayObjectAsync(displayObj);
                }
            }
        });
    }

    /// <summary>
    /// One heading group: its items plus the title shown above them.
    /// </summary>
    public class SubConditionGroup : List<DisplayObject>
    {
        public string GroupTitle { get; set; }
    }
}
