/*
 * Shows the user's bookmarks grouped by type, or a no-records view when there are none. The
 * constructor and every change to App.FirestoreDB.Bookmarks rebuild the groups first and then
 * reset the two visibility flags. Commands start a single sign-on login and refresh afterwards,
 * delete a bookmark through the store, and open a tapped bookmark.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ClinicalGuidelines.Models.FirebaseModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ClinicalGuidelines.Data;

namespace ClinicalGuidelines.ViewModels
{
    public class BookmarkPageViewModel : BaseViewModel
    {
        private ObservableCollection<BookmarkGroup> _bookmarks = new ObservableCollection<BookmarkGroup>();
        private bool _showBookmarkList;
        private bool _showNoRecordsPage;

        #region Constructor
        public BookmarkPageViewModel()
        {
            LoadBookmarkGroups();

            SetPageDisplay();

            // Unsubscribing first leaves this instance's handler attached only once.
            App.FirestoreDB.Bookmarks.CollectionChanged -= Bookmarks_CollectionChanged;
            App.FirestoreDB.Bookmarks.CollectionChanged += Bookmarks_CollectionChanged;
        }

        private void Bookmarks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadBookmarkGroups();
            SetPageDisplay();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The two flags are always set as opposites, based only on whether the store holds any
        /// bookmark.
        /// </summary>
        public void SetPageDisplay()
        {
            if (App.FirestoreDB.Bookmarks.Count > 0)
            {
                ShowBookmarkList = true;
                ShowNoRecordsPage = false;
            }
            else
            {
                ShowBookmarkList = false;
                ShowNoRecordsPage = true;
            }
        }

        /// <summary>
        /// Bookmarks is emptied first. The groups are built in a separate list and only then copied
        /// into Bookmarks one group at a time.
        /// </summary>
        private void LoadBookmarkGroups()
        {
            Bookmarks.Clear();
            var bookmarkGrouping = new ObservableCollection<BookmarkGroup>();

            var bookmarkGroup = new BookmarkGroup();

            var lastType = "";
            // Sorting by Type first makes each type one consecutive run, so a single pass that
            // starts a new group whenever the type changes is enough. Within a group, bookmarks
            // follow PageTitle order.
            foreach (var bookmark in App.FirestoreDB.Bookmarks.OrderBy(x => x.Type).ThenBy(x => x.PageTitle))
            {
                // Types are compared lowercased, and the header keeps the spelling of the run's
                // first bookmark. For example, types Content, Content, Media give "Content
                // Bookmarks" with two items and "Media Bookmarks" with one.
                if (lastType.ToLower() != bookmark.Type.ToLower())
                {
                    bookmarkGroup = new BookmarkGroup() { GroupTitle = bookmark.Type + " Bookmarks" };
                    bookmarkGrouping.Add(bookmarkGroup);
                    lastType = bookmark.Type;
                }
                bookmarkGroup.Add(bookmark);
            }

            foreach (var bookmarks in bookmarkGrouping)
            {
                Bookmarks.Add(bookmarks);
            }
        }
        #endregion

        #region Observables
        public bool ShowBookmarkList
        {
            get { return _showBookmarkList; }
            set
            {
                _showBookmarkList = value;
                OnPropertyChanged(nameof(ShowBookmarkList));
            }
        }

        public bool ShowNoRecordsPage
        {
            get { return _showNoRecordsPage; }
            set
            {
                _showNoRecordsPage = value;
                OnPropertyChanged(nameof(ShowNoRecordsPage));
            }
        }

        public ObservableCollection<BookmarkGroup> Bookmarks
        {
            get { return _bookmarks; }
            set
            {
                _bookmarks = value;
                OnPropertyChanged(nameof(Bookmarks));
            }
        }
        #endregion

        #region Commands
        public ICommand BeginLogin => new Command(async () =>
        {
            // The callback reloads whatever the success flag says.
            await LoginHelper.BeginSSOLoginAsync((bool success) =>
            {
                LoadBookmarkGroups();
                SetPageDisplay();
            });
        });

        /// <summary>
        /// Nothing is rebuilt here; the list refreshes only when the store's Bookmarks collection
        /// raises CollectionChanged.
        /// </summary>
        public ICommand DeleteBookmark => new Command<BookmarkSpot>(async (model) =>
        {
            await App.FirestoreDB.RemoveBookmark(model);
        });

        public ICommand ViewBookmark => new Command<ItemTappedEventArgs>(async (arg) =>
        {
            await NavigationHelper.NavigateToBookmarkAsync((BookmarkSpot)arg.Item);
        });
        #endregion
    }

    public class BookmarkGroup : ObservableCollection<BookmarkSpot>
    {
        public string GroupTitle { get; set; }
    }
}
