/*
 * Lists the top-level condition sections and opens the chosen one's sub-condition list. The list
 * comes from the section named "base" in the shared App.FirestoreDB store. It is loaded once at
 * construction and again whenever the store's Sections collection changes. BaseSections is cleared
 * and refilled in place, so bound views keep the same collection instance.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace ClinicalGuidelines.ViewModels
{
    public class BaseConditionSelectionViewModel : BaseViewModel
    {
        private ObservableCollection<Section> _baseSections = new ObservableCollection<Section>();

        #region Constructor
        public BaseConditionSelectionViewModel()
        {
            loadSections();

            // Removing the handler before adding it keeps this instance subscribed at most once.
            App.FirestoreDB.Sections.CollectionChanged -= Sections_CollectionChanged;
            App.FirestoreDB.Sections.CollectionChanged += Sections_CollectionChanged;
        }

        private void Sections_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            loadSections();
        }
        #endregion

        #region Observables
        public ObservableCollection<Section> BaseSections
        {
            get { return _baseSections; }
            set
            {
                _baseSections = value;
                OnPropertyChanged(nameof(BaseSections));
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// A new Command is built each time this property is read. The tapped item must be a
        /// Section, and its Id becomes the BaseCondition query value of the absolute route.
        /// </summary>
        public ICommand ViewSubConditions => new Command<object>(async (args) =>
        {
            Section item = (Section)args;
            await Shell.Current.GoToAsync(string.Format("//home/subconditionlist?BaseCondition={0}", item.Id));
        });
        #endregion

        #region Methods
        private void loadSections()
        {
            // The name match ignores case, so "Base" or "BASE" also qualify. When no such section
            // exists the method returns without clearing, so the previous list stays.
            var baseSection = App.FirestoreDB.Sections.Where(x => x.Name.ToLower() == "base").FirstOrDefault();
            if (baseSection != null)
            {
                BaseSections.Clear();

                // Children appear in ObjectReferences order, and ids with no matching section are
                // skipped.
                foreach (var sectionRef in baseSection.ObjectReferences)
                {
                    var childSection = App.FirestoreDB.Sections.Where(x => x.Id == sectionRef).FirstOrDefault();
                    if (childSection != null)
                    {
                        BaseSections.Add(childSection);
                    }
                }
            }
        }
        #endregion
    }
}
