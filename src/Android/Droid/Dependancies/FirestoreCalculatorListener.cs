/*
 * Keeps a FirestoreDB's Calculators collection in step with a Firestore query. The document
 * changes in each snapshot become Calculator objects, which are applied as adds, in-place
 * replacements or removals, matched by document Id. A missing or null text field becomes null,
 * Definition is parsed from JSON, and CreatedDate is converted from a Firestore Timestamp.
 * Snapshots that arrive with an error are dropped and leave the collection unchanged.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using Firebase.Firestore;
using Java.Lang;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ClinicalGuidelines.Droid.Dependancies
{
    public class FirestoreCalculatorListener : Java.Lang.Object, IEventListener
    {
        public FirestoreDB database { get; set; }

        public FirestoreCalculatorListener(FirestoreDB dbRef)
        {
            database = dbRef;
        }

        public void OnEvent(Java.Lang.Object obj, FirebaseFirestoreException error)
        {
            if (error != null)
            {
                return;
            }
            // Only DocumentChanges are applied. The first snapshot lists every matching document
            // as Added, and later snapshots list only the differences.
            LoadCalculatorData((QuerySnapshot)obj);
        }

        private void LoadCalculatorData(QuerySnapshot snapshot)
        {
            for (var i = 0; i < snapshot.DocumentChanges.Count; i++)
            {
                var change = snapshot.DocumentChanges[i];
                var newObject = new Calculator
                {
                    Type = ObjectType.Calculator,
                    Id = change.Document.Id,
                    Name = (change.Document.Data.ContainsKey("Name") && change.Document.Data["Name"] != null) ? change.Document.Data["Name"].ToString() : null,
                    Title = (change.Document.Data.ContainsKey("Title") && change.Document.Data["Title"] != null) ? change.Document.Data["Title"].ToString() : null,
                    GroupingHeader = (change.Document.Data.ContainsKey("GroupingHeader") && change.Document.Data["GroupingHeader"] != null) ? change.Document.Data["GroupingHeader"].ToString() : null,
                    IconURL = (change.Document.Data.ContainsKey("IconURL") && change.Document.Data["IconURL"] != null) ? change.Document.Data["IconURL"].ToString() : null,
                    CreatedDate = (change.Document.Data.ContainsKey("CreatedDate") && change.Document.Data["CreatedDate"] != null) ? DateTimeOffset.FromUnixTimeSeconds(GetTimestampSeconds(change.Document.Data["CreatedDate"])).DateTime : default,

                };

                if (change.Document.Data.ContainsKey("Definition") && change.Document.Data["Definition"] != null)
                {
                    // The field holds JSON text that is deserialized into CalculatorDefinition.
                    // Without the field, Definition keeps its default.
                    newObject.Definition = JsonConvert.DeserializeObject<CalculatorDefinition>(change.Document.Data["Definition"].ToString());
                }
                // Looks up the item by document Id; if that Id appears more than once, the first
                // match is the one updated or removed.
                var existingObject = database.Calculators.Where(x => x.Id == change.Document.Id).FirstOrDefault();

                if (change.GetType() == DocumentChange.Type.Added)
                {
                    // An Added change for an Id that is already present is ignored, so the
                    // existing object stays in place.
                    if (existingObject == null)
                    {
                        database.Calculators.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Modified)
                {
                    if (existingObject != null)
                    {
                        // Replacing at the same index keeps the item's position in the list. A
                        // Modified change for an unknown Id is appended instead.
                        int index = database.Calculators.IndexOf(existingObject);
                        database.Calculators.RemoveAt(index);
                        database.Calculators.Insert(index, newObject);
                    }
                    else
                    {
                        database.Calculators.Add(newObject);
                    }
                }
                else if (change.GetType() == DocumentChange.Type.Removed)
                {
                    // A removal for an Id that is not in the collection does nothing.
                    if (existingObject != null)
                    {
                        database.Calculators.Remove(existingObject);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Timestamp's whole seconds and drops the nanoseconds. Anything that is not a
        /// Timestamp gives 0, which makes CreatedDate the Unix epoch, 1970-01-01. For example,
        /// Seconds = 86400 gives 1970-01-02 00:00 UTC.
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
