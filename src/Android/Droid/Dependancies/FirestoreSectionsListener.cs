/*
 * Mirrors the Firestore Sections collection into FirestoreDB.Sections. Each document change in a
 * snapshot becomes a Section tagged ObjectType.Section, and the matching entry is added, replaced
 * in place or removed by document Id, under the same rules as the content and bookmark listeners.
 * Besides text fields, a section carries ObjectReferences, a list of strings read from a Firestore
 * array through GetStringList, and a CreatedDate built from a Firestore Timestamp.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using Firebase.Firestore;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClinicalGuidelines.Droid.Dependancies
{
    public class FirestoreSectionsListener : Java.Lang.Object, IEventListener
    {
        public FirestoreDB database { get; set; }

        public FirestoreSectionsListener(FirestoreDB dbRef)
        {
            database = dbRef;
        }

        public void OnEvent(Java.Lang.Object obj, FirebaseFirestoreException error)
        {
            // Error snapshots are ignored, and Sections keeps its last state.
            if (error != null)
            {
                return;
            }
            LoadSectionsData((QuerySnapshot)obj);
        }

        private void LoadSectionsData(QuerySnapshot snapshot)
        {
            for (var i = 0; i < snapshot.DocumentChanges.Count; i++)
            {
                var change = snapshot.DocumentChanges[i];
                // Missing or null text fields stay null, but ObjectReferences is never null: a
                // missing or null field gives an empty list, as does a value that is not an array.
                // CreatedDate falls back to default(DateTime) when missing and to the Unix epoch
                // when the value is not a Timestamp.
                var newObject = new Section
                {
                    Type = ObjectType.Section,
                    Id = change.Document.Id,
                    Name = (change.Document.Data.ContainsKey("Name") && change.Document.Data["Name"] != null) ? change.Document.Data["Name"].ToString() : null,
                    Title = (change.Document.Data.ContainsKey("Title") && change.Document.Data["Title"] != null) ? change.Document.Data["Title"].ToString() : null,
                    SubTitle = (change.Document.Data.ContainsKey("SubTitle") && change.Document.Data["SubTitle"] != null) ? change.Document.Data["SubTitle"].ToString() : null,
                    GroupingHeader = (change.Document.Data.ContainsKey("GroupingHeader") && change.Document.Data["GroupingHeader"] != null) ? change.Document.Data["GroupingHeader"].ToString() : null,
                    IconURL = (change.Document.Data.ContainsKey("IconURL") && change.Document.Data["IconURL"] != null) ? change.Document.Data["IconURL"].ToString() : null,
                    ObjectReferences = (change.Document.Data.ContainsKey("ObjectReferences") && change.Document.Data["ObjectReferences"] != null) ? GetStringList(change.Document.Data["ObjectReferences"]) : new List<string>(),
                    CreatedDate = (change.Document.Data.ContainsKey("CreatedDate") && change.Document.Data["CreatedDate"] != null) ? DateTimeOffset.FromUnixTimeSeconds(GetTimestampSeconds(change.Document.Data["CreatedDate"])).DateTime : default,
                };

                // Matching is by document Id alone, and the first entry with that Id wins.
                var existingObject = database.Sections.Where(x => x.Id == change.Document.Id).FirstOrDefault();

                if (change.GetType() == DocumentChange.Type.Added)
                {
                    // An Added change for an Id already held is skipped rather than listed twice.
                    if (existingObject == null)
                    {
                        database.Sections.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Modified)
                {
                    if (existingObject != null)
                    {
                        // Removing and reinserting at the same index keeps the section's position;
                        // a Modified change for an unknown Id is appended instead.
                        int index = database.Sections.IndexOf(existingObject);
                        database.Sections.RemoveAt(index);
                        database.Sections.Insert(index, newObject);
                    }
                    else
                    {
                        database.Sections.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Removed)
                {
                    if (existingObject != null)
                    {
                        database.Sections.Remove(existingObject);
                    }
                }
            }
        }

        /// <summary>
        /// Expects the array as a JavaList and turns each element into its ToString form, keeping
        /// order, so an array of "s1" and "s2" gives a two-item list. A value that is not a
        /// JavaList, or a null element whose ToString throws, is caught and the whole result comes
        /// back as an empty list.
        /// </summary>
        private List<string> GetStringList(Java.Lang.Object obj)
        {
            try
            {
                var list = (Android.Runtime.JavaList)obj;
                return list.Cast<Java.Lang.Object>().Select(x => x.ToString()).ToList();
            }
            catch (System.Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Only the Seconds part is read; a value that is not a Timestamp is caught and gives 0,
        /// which becomes the epoch.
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
