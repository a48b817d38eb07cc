/*
 * Moves the Shell to a page for a chosen display object or saved bookmark, or back one level. The
 * static properties record the last bookmark link, display object and type, so other code can read
 * where the user is. Media references open in the browser, and the other object types get a route
 * built from the current page's route. Each route is registered just before it is navigated to.
 */
using ClinicalGuidelines.Models.FirebaseModels;
using ClinicalGuidelines.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ClinicalGuidelines.Data
{
    public static class NavigationHelper
    {
        public static string CurrentBookmarkLink { get; set; }
        public static DisplayObject CurrentDisplayObject { get; set; }
        public static string CurrentDisplayObjectType { get; set; }

        public static async Task NavigateToDisplayObjectAsync(DisplayObject obj)
        {
            // Reads the route of the page shown in the current Shell section, so new routes nest
            // under it: a current route "home" gives "home/sectiondisplay".
            string currentRoute = Routing.GetRoute(((IShellSectionController)Shell.Current?.CurrentItem?.CurrentItem)?.PresentedPage);
            // Set before any branch, so media objects and unmatched types also become the current
            // object.
            CurrentDisplayObject = obj;

            if (obj.Type == ObjectType.MediaReference)
            {
                // Looks the media up by Id; if none matches, nothing opens and no navigation
                // happens.
                MediaReference media = App.FirestoreDB.MediaReferences.FirstOrDefault(x => x.Id == obj.Id);
                if (media != null)
                {
                    await Browser.OpenAsync(media.MediaURL);
                }
            }
            else if (obj.Type == ObjectType.Section)
            {
                string routeName = $"{currentRoute}/sectiondisplay";
                // Stores only the page-relative route, not the nested one; this branch leaves
                // CurrentDisplayObjectType as it was.
                CurrentBookmarkLink = $"sectiondisplay?SectionId={obj.Id}";

                // The route must be registered before GoToAsync can resolve it.
                Routing.RegisterRoute(routeName, typeof(SectionDisplayPage));
                await Shell.Current.GoToAsync($"{routeName}?SectionId={obj.Id}");
            }
            else if (obj.Type == ObjectType.Content)
            {
                string routeName = $"{currentRoute}/contentdisplay";
                CurrentBookmarkLink = $"contentdisplay?PageId={obj.Id}";
                CurrentDisplayObjectType = "Content";

                Routing.RegisterRoute(routeName, typeof(ContentDisplayPage));
                await Shell.Current.GoToAsync($"{routeName}?PageId={obj.Id}");
            }
            else if (obj.Type == ObjectType.Calculator)
            {
                string routeName = $"{currentRoute}/calculatordisplay";
                CurrentBookmarkLink = $"calculatordisplay?ItemId={obj.Id}";
                CurrentDisplayObjectType = "Calculator";

                Routing.RegisterRoute(routeName, typeof(CalculatorDisplayPage));
                await Shell.Current.GoToAsync($"{routeName}?ItemId={obj.Id}");
            }
        }

        public static async Task NavigateToBookmarkAsync(BookmarkSpot savedSpot)
        {
            CurrentBookmarkLink = savedSpot.NavReference;
            // Takes the Id after the last '=', e.g. "contentdisplay?PageId=42" gives "42"; with no
            // '=', LastIndexOf returns -1 and the whole string is used.
            CurrentDisplayObject = App.FirestoreDB.FindObjectByReferenceId(savedSpot.NavReference.Substring(savedSpot.NavReference.LastIndexOf("=") + 1));
            CurrentDisplayObjectType = savedSpot.Type;

            await Shell.Current.GoToAsync(savedSpot.NavReference);
        }

        public static async Task NavigateToSectionAsync(string route)
        {
            await Shell.Current.GoToAsync(route);    
        }

        public static async Task NavigateBack()
        {
            // With more than one page on the stack it pops one level, otherwise it jumps to the
            // absolute home route.
            if (Shell.Current.Navigation.NavigationStack.Count > 1)
            {
                await Shell.Current.GoToAsync("..");
            }
            else
            {
                await Shell.Current.GoToAsync("//home");
            }
        }
    }
}
