/*
 * Data store reached through App.FirestoreDB. It offers four observable collections of guideline
 * objects plus the user's bookmarks, a lookup by Id across the four, and starting, stopping,
 * saving and deleting bookmarks, with saves and deletes showing up in Bookmarks only through the
 * listener.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ClinicalGuidelines.Models.FirebaseModels;

namespace ClinicalGuidelines.Interfaces
{
    public interface IFirestoreDB
    {
        ObservableCollection<Section> Sections { get; }

        ObservableCollection<Content> Content { get; }

        ObservableCollection<MediaReference> MediaReferences { get; }

        ObservableCollection<Calculator> Calculators { get; }

        ObservableCollection<BookmarkSpot> Bookmarks { get; }

        DisplayObject FindObjectByReferenceId(string referenceId);

        void StartBookmarkListener();

        void StopBookmarkListener();

        void SaveBookmark(BookmarkSpot bookmark);

        Task RemoveBookmark(BookmarkSpot bookmark);
    }
}
