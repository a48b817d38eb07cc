/*
 * Keeps FirestoreDB.Bookmarks in step with a Firestore bookmark query. Each snapshot is walked
 * change by change, and every changed document is turned into a BookmarkSpot. That object is then
 * added to, put in place of, or taken out of the shared collection according to the change's kind,
 * with entries matched by document Id. The listener writes straight into the FirestoreDB that
 * created it, so every edit raises that ObservableCollection's change notifications as it happens.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using Firebase.Firestore;
using Java.Lang;
using System.Linq;

namespace ClinicalGuidelines.Droid.Dependancies
{
    public class FirestoreBookmarksListener : Java.Lang.Object, IEventListener
    {
        public FirestoreDB database { get; set; }

        public FirestoreBookmarksListener(FirestoreDB dbRef)
        {
            database = dbRef;
        }

        public void OnEvent(Java.Lang.Object obj, FirebaseFirestoreException error)
        {
            // A snapshot that arrives with an error is dropped silently, leaving Bookmarks exactly
            // as it was.
            if (error != null)
            {
                return;
            }
            LoadBookmarksData((QuerySnapshot)obj);
        }

        private void LoadBookmarksData(QuerySnapshot snapshot)
        {
            for (var i = 0; i < snapshot.DocumentChanges.Count; i++)
            {
                var change = snapshot.DocumentChanges[i];
                // Each field is copied as text only when the document has the key and its value is
                // not null; otherwise the property stays null, so a document lacking PageTitle
                // gives a bookmark whose PageTitle is null. Id comes from the document itself, not
                // from its fields.
                var newObject = new BookmarkSpot
                {
                    Id = change.Document.Id,
                    UserId = (change.Document.Data.ContainsKey("UserId") && change.Document.Data["UserId"] != null) ? change.Document.Data["UserId"].ToString() : null,
                    PageTitle = (change.Document.Data.ContainsKey("PageTitle") && change.Document.Data["PageTitle"] != null) ? change.Document.Data["PageTitle"].ToString() : null,
                    NavReference = (change.Document.Data.ContainsKey("NavReference") && change.Document.Data["NavReference"] != null) ? change.Document.Data["NavReference"].ToString() : null,
                    Type = (change.Document.Data.ContainsKey("Type") && change.Document.Data["Type"] != null) ? change.Document.Data["Type"].ToString() : null,
                };

                // Lookup is by Id only; if two entries share an Id, only the first is ever
                // replaced or removed.
                var existingObject = database.Bookmarks.Where(x => x.Id == change.Document.Id).FirstOrDefault();

                if (change.GetType() == DocumentChange.Type.Added)
                {
                    // An Added change for an Id already held is ignored, so documents a restarted
                    // query reports again are not listed twice.
                    if (existingObject == null)
                    {
                        database.Bookmarks.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Modified)
                {
                    if (existingObject != null)
                    {
                        // RemoveAt then Insert at the same index replaces the entry in place, so a
                        // changed bookmark keeps its position; a Modified change for an Id not yet
                        // held is appended at the end instead.
                        int index = database.Bookmarks.IndexOf(existingObject);
                        database.Bookmarks.RemoveAt(index);
                        database.Bookmarks.Insert(index, newObject);
                    }
                    else
                    {
                        database.Bookmarks.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Removed)
                {
                    if (existingObject != null)
                    {
                        database.Bookmarks.Remove(existingObject);
                    }
                }
            }
        }
    }
}
