/*
 * Android implementation of IFirestoreDB that holds the guideline data and the signed-in user's
 * bookmarks in ObservableCollections filled from Firestore. Its constructor attaches one snapshot
 * listener per content collection, and each listener writes back into this object. Bookmarks come
 * from a query filtered by user, which can be started and stopped. Saves and deletes go to
 * Firestore only, and the local Bookmarks list changes when the listener reports the result.
 */
using Android.Gms.Extensions;
using ClinicalGuidelines.Interfaces;
using ClinicalGuidelines.Models.FirebaseModels;
using Firebase.Firestore;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ClinicalGuidelines.Droid.Dependancies
{
    public class FirestoreDB : IFirestoreDB
    {
        public ObservableCollection<Section> Sections { get; } = new ObservableCollection<Section>();

        public ObservableCollection<Content> Content { get; } = new ObservableCollection<Content>();

        public ObservableCollection<MediaReference> MediaReferences { get; } = new ObservableCollection<MediaReference>();

        public ObservableCollection<Calculator> Calculators { get; } = new ObservableCollection<Calculator>();

        public ObservableCollection<BookmarkSpot> Bookmarks { get; } = new ObservableCollection<BookmarkSpot>();

        IListenerRegistration bookmarkRegistration { get; set; }

        public FirestoreDB()
        {
            FirebaseFirestore.Instance.Collection("Sections").AddSnapshotListener(new FirestoreSectionsListener(this));
            FirebaseFirestore.Instance.Collection("Content").AddSnapshotListener(new FirestoreContentListener(this));
            FirebaseFirestore.Instance.Collection("MediaReferences").AddSnapshotListener(new FirestoreMediaReferencesListener(this));
            FirebaseFirestore.Instance.Collection("Calculators").AddSnapshotListener(new FirestoreCalculatorListener(this));
            // App.FirebaseAuth must already be set when this constructor runs. The bookmark query
            // starts here only if a user is signed in at that moment; otherwise it waits for a
            // StartBookmarkListener call.
            if (App.FirebaseAuth.IsSignedIn)
            {
                StartBookmarkListener();
            }
        }

        public DisplayObject FindObjectByReferenceId(string referenceId)
        {
            // Searches Sections, then Content, MediaReferences and Calculators, and returns the
            // first hit, or null when no collection holds the Id; an Id present in both Sections
            // and Content yields the Section.
            DisplayObject displayObject = Sections.FirstOrDefault(x => x.Id == referenceId);
            if (displayObject == null)
            {
                displayObject = Content.FirstOrDefault(x => x.Id == referenceId);
            }
            if (displayObject == null)
            {
                displayObject = MediaReferences.FirstOrDefault(x => x.Id == referenceId);
            }
            if (displayObject == null)
            {
                displayObject = Calculators.FirstOrDefault(x => x.Id == referenceId);
            }
            return displayObject;
        }

        public void StartBookmarkListener()
        {
            // Removing any earlier registration first means a second call replaces the query
            // instead of adding another listener. Bookmarks is not cleared here, so entries
            // already held stay and the listener's Added guard skips them when reported again.
            // App.FirebaseAuth.User must be non-null, since its AptifyUserId filters the query.
            bookmarkRegistration?.Remove();
            bookmarkRegistration = FirebaseFirestore.Instance.Collection("Bookmarks")
                .WhereEqualTo("UserId", App.FirebaseAuth.User.AptifyUserId)
                .AddSnapshotListener(new FirestoreBookmarksListener(this));
        }

        public void StopBookmarkListener()
        {
            bookmarkRegistration?.Remove();
            // Dropping the registration and the list leaves no bookmarks behind; a later
            // StartBookmarkListener refills them from its query.
            bookmarkRegistration = null;
            Bookmarks.Clear();
        }

        public void SaveBookmark(BookmarkSpot bookmark)
        {
            // Bookmark.Id is not written: Firestore gives the new document its own Id, and the
            // bookmark reaches Bookmarks only when the listener reports the Added change.
            var data = new Java.Util.HashMap();
            data.Put("UserId", bookmark.UserId);
            data.Put("PageTitle", bookmark.PageTitle);
            data.Put("NavReference", bookmark.NavReference);
            data.Put("Type", bookmark.Type);
            FirebaseFirestore.Instance.Collection("Bookmarks").Add(data);
        }

        public Task RemoveBookmark(BookmarkSpot bookmark)
        {
            // The document is deleted by Id, and the returned task completes when Firestore
            // reports completion. The entry leaves Bookmarks through the listener's Removed
            // change, not here.
            return FirebaseFirestore.Instance.Collection("Bookmarks").Document(bookmark.Id).Delete().AsAsync();
        }
    }
}
