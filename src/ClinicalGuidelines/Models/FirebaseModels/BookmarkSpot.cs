/*
 * Stored bookmark record linking a user to a page by its title, a navigation reference and a type
 * string.
 */
using System;

namespace ClinicalGuidelines.Models.FirebaseModels
{
    public class BookmarkSpot
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string PageTitle { get; set; }
        public string NavReference { get; set; }
        public string Type { get; set; }
    }
}
