/*
 * A tab bar view with home, bookmark and share buttons, where the bookmark button toggles whether
 * the page named by NavigationHelper.CurrentBookmarkLink is stored in App.FirestoreDB.Bookmarks
 * and swaps its icon to match. Each button's visibility is a bindable property whose change
 * callback copies the new value into a plain property that raises PropertyChanged. The constructor
 * picks the first icon by looking up the current link, so NavigationHelper and App.FirestoreDB
 * must already be set when the bar is created.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ClinicalGuidelines.Data;
using ClinicalGuidelines.Models.FirebaseModels;

namespace ClinicalGuidelines.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UtilityTabBar : ContentView
    {
        /// <summary>
        /// Defaults to true and binds two-way; when it changes, HomeButtonVisibleChanged copies the
        /// value into HomeButtonVisible. The bookmark and share properties below follow the same
        /// pattern.
        /// </summary>
        public static readonly BindableProperty HomeButtonVisibleProperty = BindableProperty.Create(nameof(HomeButtonVisible), typeof(bool), typeof(UtilityTabBar), true, BindingMode.TwoWay, propertyChanged: HomeButtonVisibleChanged);

        public static readonly BindableProperty BookmarkButtonVisibleProperty = BindableProperty.Create(nameof(BookmarkButtonVisible), typeof(bool), typeof(UtilityTabBar), true, BindingMode.TwoWay, propertyChanged: BookmarkButtonVisibleChanged);

        public static readonly BindableProperty ShareButtonVisibleProperty = BindableProperty.Create(nameof(ShareButtonVisible), typeof(bool), typeof(UtilityTabBar), true, BindingMode.TwoWay, propertyChanged: ShareButtonVisibleChanged);

        /// <summary>
        /// Backed by a field rather than GetValue, so the bindable property reaches it only through
        /// its change callback; OnPropertyChanged lets XAML bound to it refresh.
        /// </summary>
        public bool HomeButtonVisible
        {
            get => _homeButtonVisible;
            set
            {
                _homeButtonVisible = value;
                OnPropertyChanged(nameof(HomeButtonVisible));
            }
        }
        private bool _homeButtonVisible = true;

        public bool BookmarkButtonVisible
        {
            get => _bookmarkButtonVisible;
            set
            {
                _bookmarkButtonVisible = value;
                OnPropertyChanged(nameof(BookmarkButtonVisible));
            }
        }
        private bool _bookmarkButtonVisible = true;

        public bool ShareButtonVisible
        {
            get => _shareButtonVisible;
            set
            {
                _shareButtonVisible = value;
                OnPropertyChanged(nameof(ShareButtonVisible));
            }
        }
        private bool _shareButtonVisible = true;

        /// <summary>
        /// The icon shown on the bookmark button: outline when the current page has no bookmark,
        /// filled when it has one.
        /// </summary>
        public ImageSource BookmarkButtonSource
        {
            get => _bookmarkButtonSource;
            set
            {
                _bookmarkButtonSource = value;
                OnPropertyChanged(nameof(BookmarkButtonSource));
            }
        }
        private ImageSource _bookmarkButtonSource { get; set; }

        public UtilityTabBar()
        {
            // A bookmark matches when its NavReference equals the current link; no match gives
            // null and so the outline icon.
            var pageToMark = NavigationHelper.CurrentBookmarkLink;
            if (App.FirestoreDB.Bookmarks.FirstOrDefault(x => x.NavReference == pageToMark) == null)
            {
                BookmarkButtonSource = ImageSource.FromFile("bookmarkiconblue");
            }
            else
            {
                BookmarkButtonSource = ImageSource.FromFile("bookmarkiconbluefilled");
            }
                
            InitializeComponent();
        }

        private static void HomeButtonVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast holds because the property is registered with UtilityTabBar as its
            // declaring type.
            var tabBar = (UtilityTabBar)bindable;
            tabBar.HomeButtonVisible = (bool)newValue;
        }

        private static void BookmarkButtonVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabBar = (UtilityTabBar)bindable;
            tabBar.BookmarkButtonVisible = (bool)newValue;
        }

        private static void ShareButtonVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabBar = (UtilityTabBar)bindable;
            tabBar.ShareButtonVisible = (bool)newValue;
        }

        async void HomeButton_Clicked(Object sender, EventArgs e)
        {
            // Pops the pushed pages first, then routes to the absolute "///home" route, which
            // Shell treats as a new root.
            await Shell.Current.Navigation.PopToRootAsync();
            await Shell.Current.GoToAsync("///home");
        }

        async void BookmarkButton_Clicked(Object sender, EventArgs e)
        {
            await ExecuteBookmarkAction();
        }

        /// <summary>
        /// One lookup decides the toggle: with no match a new BookmarkSpot is saved, and with a
        /// match that bookmark is removed; the icon is updated after either branch.
        /// </summary>
        private async Task ExecuteBookmarkAction()
        {
            var bookmark = App.FirestoreDB.Bookmarks.FirstOrDefault(x => x.NavReference == NavigationHelper.CurrentBookmarkLink);
            if (bookmark == null)
            {
                var newSpot = new BookmarkSpot
                {
                    UserId = App.FirebaseAuth.User.AptifyUserId,
                    NavReference = NavigationHelper.CurrentBookmarkLink,
                    PageTitle = NavigationHelper.CurrentDisplayObject.Name ?? "",
                    Type = NavigationHelper.CurrentDisplayObjectType
                };
                App.FirestoreDB.SaveBookmark(newSpot);
                BookmarkButtonSource = ImageSource.FromFile("bookmarkiconbluefilled");
            }
            else
            {
                // Awaited, so the outline icon appears only after RemoveBookmark completes; if it
                // throws, the icon stays filled.
                await App.FirestoreDB.RemoveBookmark(bookmark);
                BookmarkButtonSource = ImageSource.FromFile("bookmarkiconblue");
            }
        }
    }
}
