/*
 * Mirrors a Firestore query into a FirestoreDB's MediaReferences collection. Each snapshot's
 * document changes are mapped to MediaReference objects and merged by document Id: Added inserts
 * only new Ids, Modified replaces in place or appends, and Removed deletes. Absent or null text
 * fields become null, and CreatedDate is taken from a Firestore Timestamp. A snapshot delivered
 * with an error is ignored, so the collection keeps its last state.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using Firebase.Firestore;
using Java.Lang;
using System;
using System.Linq;

namespace ClinicalGuidelines.Droid.Dependancies
{
    public class FirestoreMediaReferencesListener : Java.Lang.Object, IEventListener
    {
        public FirestoreDB database { get; set; }

        public FirestoreMediaReferencesListener(FirestoreDB dbRef)
        {
            database = dbRef;
        }

        public void OnEvent(Java.Lang.Object obj, FirebaseFirestoreException error)
        {
            if (error != null)
            {
                return;
            }
            // Walks only the changed documents. The first snapshot reports every document as
            // Added, and later snapshots report only what differs.
            LoadMediaReferencesData((QuerySnapshot)obj);
        }

        private void LoadMediaReferencesData(QuerySnapshot snapshot)
        {
            for (var i = 0; i < snapshot.DocumentChanges.Count; i++)
            {
                var change = snapshot.DocumentChanges[i];
                // Unlike calculators, media references carry a MediaURL and have no Definition.
                var newObject = new MediaReference
                {
                    Type = ObjectType.MediaReference,
                    Id = change.Document.Id,
                    Name = (change.Document.Data.ContainsKey("Name") && change.Document.Data["Name"] != null) ? change.Document.Data["Name"].ToString() : null,
                    Title = (change.Document.Data.ContainsKey("Title") && change.Document.Data["Title"] != null) ? change.Document.Data["Title"].ToString() : null,
                    GroupingHeader = (change.Document.Data.ContainsKey("GroupingHeader") && change.Document.Data["GroupingHeader"] != null) ? change.Document.Data["GroupingHeader"].ToString() : null,
                    IconURL = (change.Document.Data.ContainsKey("IconURL") && change.Document.Data["IconURL"] != null) ? change.Document.Data["IconURL"].ToString() : null,
                    MediaURL = (change.Document.Data.ContainsKey("MediaURL") && change.Document.Data["MediaURL"] != null) ? change.Document.Data["MediaURL"].ToString() : null,
                    CreatedDate = (change.Document.Data.ContainsKey("CreatedDate") && change.Document.Data["CreatedDate"] != null) ? DateTimeOffset.FromUnixTimeSeconds(GetTimestampSeconds(change.Document.Data["CreatedDate"])).DateTime : default,
                };

                // Matches on document Id; when duplicates exist, the first one found is the one
                // affected.
                var existingObject = database.MediaReferences.Where(x => x.Id == change.Document.Id).FirstOrDefault();

                if (change.GetType() == DocumentChange.Type.Added)
                {
                    // A duplicate Added for an Id that is already held is skipped, keeping the
                    // current object.
                    if (existingObject == null)
                    {
                        database.MediaReferences.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Modified)
                {
                    if (existingObject != null)
                    {
                        // Removing and reinserting at one index keeps the list order. An unseen Id
                        // in a Modified change is appended to the end.
                        int index = database.MediaReferences.IndexOf(existingObject);
                        database.MediaReferences.RemoveAt(index);
                        database.MediaReferences.Insert(index, newObject);
                    }
                    else
                    {
                        database.MediaReferences.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Removed)
                {
                    // Ids that are not present are ignored on removal.
                    if (existingObject != null)
                    {
                        database.MediaReferences.Remove(existingObject);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the Timestamp's seconds and discards the nanoseconds. A value of another type
        /// yields 0, so CreatedDate falls back to 1970-01-01 UTC. For example, Seconds = 3600 gives
        /// 1970-01-01 01:00.
        /// </summary>
        private long GetTimestampSeconds(Java.Lang.Object obj)
        {
            try
            {
                var timestamp = (Firebase.Timestamp)obj;
                return timestamp.Seconds;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
    }
}
