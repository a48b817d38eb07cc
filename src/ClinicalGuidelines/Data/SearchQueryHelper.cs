/*
 * Finds content items whose body, references or title contain a search term and returns them as an
 * observable collection.
 */
using System;
using System.Linq;
using ClinicalGuidelines.Models.FirebaseModels;
using System.Collections.ObjectModel;

namespace ClinicalGuidelines.Data
{
    public static class SearchQueryHelper
    {
        public static ObservableCollection<Content> GetBasicResults(string searchTerm)
        {
            // Matching ignores case by lower-casing both sides, and null or whitespace fields are
            // skipped. Results sort by Name, then GroupingHeader.
            return new ObservableCollection<Content>(App.FirestoreDB.Content
                    .Where(x => (!string.IsNullOrWhiteSpace(x.Body) && x.Body.ToLower().Contains(searchTerm.ToLower())) || 
                                (!string.IsNullOrWhiteSpace(x.References) && x.References.ToLower().Contains(searchTerm.ToLower())) ||
                                (!string.IsNullOrWhiteSpace(x.Title) && x.Title.ToLower().Contains(searchTerm.ToLower())))
                    .ToList()
                    .OrderBy(x => x.Name)
                    .ThenBy(x => x.GroupingHeader));
        }
    }
}
