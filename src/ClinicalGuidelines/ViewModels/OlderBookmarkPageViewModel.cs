/*
 * Backs the bookmark list with two commands. Deleting removes a bookmark through the bookmarks
 * service and reloads the list. Viewing matches the bookmark's parent id against the current
 * page's menu items and runs that item's command. SetPageDisplay lets the page recheck the display
 * when it is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using ClinicalGuidelines.Models;

namespace ClinicalGuidelines.ViewModels
{
    public class BookmarkPageViewModel : BaseViewModel
    {
        public Command<Bookmark> DeleteBookmark { get; }
        public Command<Bookmark> ViewBookmark { get; }

        public BookmarkPageViewModel()
        {            
            // Both commands receive the bound Bookmark as their parameter and start the async work
            // without waiting for it to finish.
            DeleteBookmark = new Command<Bookmark>(async (model) => await DeleteBookmarkItem(model));
            ViewBookmark = new Command<Bookmark>(async (model) => await ViewBookmarkItem(model));
        }

        public void SetPageDisplay()
        {
            CheckPageDisplay();
        }

        private async Task DeleteBookmarkItem(Bookmark model)
        {
            await BookmarksService.DeleteBookmark(model.Id);
            // The list is fetched again after the delete instead of being edited in place, so the
            // display check that follows sees the stored state.
            Bookmarks = await BookmarksService.GetBookmarks();
            CheckPageDisplay();
        }

        private async Task ViewBookmarkItem(Bookmark model)
        {
            // PageType is stored as a string, and a value that does not parse to
            // Constants.PageType makes this command do nothing.
            if (Enum.TryParse(model.PageType, out Constants.PageType pageType))
            {
                (Tuple<string, string> Tabs, List<MenuItem> Items) currentPageInfo = await GuidelinesLoader.GetCurrentPageInfoAsync();

                // Condition bookmarks pass the whole bookmark to the parent's page command, while
                // every other page type navigates with only the bookmark id.
                if (pageType == Constants.PageType.Condition)
                {
                    // If no item has the parent id, or the item is another menu item type, the as
                    // cast yields null and nothing runs.
                    ConditionsMenuItem? conditionsMenuItem = currentPageInfo.Items.FirstOrDefault(item => item.Id == model.ParentId) as ConditionsMenuItem;
                    conditionsMenuItem?.GetPageCommand?.Execute(model);
                }
                else
                {
                    WebPageMenuItem? webPageMenuItem = currentPageInfo.Items.FirstOrDefault(item => item.Id == model.ParentId) as WebPageMenuItem;
                    webPageMenuItem?.NavigateCommand?.Execute(model.Id);
                }
            }                              
        }
    }
}
