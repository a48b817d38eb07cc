// Stand-in for Xamarin.Forms (not served here): pages, the application, resources and Shell navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Xamarin.Forms
{
    public interface IQueryAttributable
    {
        void ApplyQueryAttributes(IDictionary<string, string> query);
    }

    public interface IShellSectionController
    {
        Page PresentedPage { get; }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }

        Task PopToRootAsync();
    }

    public class Application : Element
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public Page MainPage { get; set; }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; } = new List<Setter>();

        internal void ApplyTo(BindableObject target)
        {
            foreach (var setter in Setters)
            {
                // Setter.Property is a name string here, and only the part after its last dot is
                // used to assign the value by that name; in Xamarin.Forms Setter.Property is a
                // BindableProperty.
                XamlLoader.Assign(target, setter.Property.Split('.').Last(), setter.Value);
            }
        }
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public static class DependencyService
    {
        private static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            implementations[typeof(T)] = typeof(TImpl);
        }

        public static T Get<T>() where T : class
        {
            if (!instances.TryGetValue(typeof(T), out var instance))
            {
                // A type with no registered implementation throws KeyNotFoundException here, while
                // Xamarin.Forms returns null for it.
                instances[typeof(T)] = instance = Activator.CreateInstance(implementations[typeof(T)]);
            }
            return (T)instance;
        }
    }

    public class Page : VisualElement
    {
        public string Title { get { return Get<string>(); } set { Set(value); } }
        public INavigation Navigation => Shell.Current?.CurrentItem?.CurrentItem;

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // Only writes a console line and completes at once, whereas Xamarin.Forms shows a
            // dialog and completes when the user dismisses it.
            Console.WriteLine($"! {title}: {message} [{cancel}]");
            return Task.CompletedTask;
        }

        protected virtual void OnAppearing()
        {
        }

        internal void SendAppearing()
        {
            OnAppearing();
        }

        internal override IEnumerable<BindableObject> LogicalChildren => new[] { (BindableObject)GetValue(Shell.TitleViewProperty) };
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content
        {
            get { return Get<View>(); }
            set { SetChild(value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => base.LogicalChildren.Append(Content);
    }

    public static class Routing
    {
        public static readonly BindableProperty RouteProperty = BindableProperty.CreateAttached("Route", typeof(string), typeof(Routing), null);
        private static readonly Dictionary<string, Type> routes = new Dictionary<string, Type>();

        public static void RegisterRoute(string route, Type type)
        {
            routes[route] = type;
        }

        public static string GetRoute(BindableObject obj)
        {
            return obj == null ? null : (string)obj.GetValue(RouteProperty);
        }

        // the page of the last segment, by the longest registered route that ends there
        internal static Page Create(IList<string> segments, int last)
        {
            for (var first = 0; first <= last; first++)
            {
                if (routes.TryGetValue(string.Join("/", segments.Skip(first).Take(last - first + 1)), out var type))
                {
                    var page = (Page)Activator.CreateInstance(type);
                    page.SetValue(RouteProperty, segments[last]);
                    return page;
                }
            }
            throw new ArgumentException($"unable to figure out route for: {string.Join("/", segments)}");
        }
    }

    [ContentProperty("Items")]
    public class ShellItem : Element
    {
        private ShellSection section;

        public ShellItem()
        {
            Items = Collection<ShellContent>();
        }

        public string Title { get { return Get<string>(); } set { Set(value); } }
        public string Route { get { return Get<string>(); } set { Set(value); } }
        public ImageSource Icon { get { return Get<ImageSource>(); } set { Set(value); } }
        public ImageSource FlyoutIcon { get { return Get<ImageSource>(); } set { Set(value); } }
        public IList<ShellContent> Items { get; }
        /// <summary>
        /// Only Items[0] is used, wrapped in a section on first read and kept after that; in
        /// Xamarin.Forms Items holds ShellSection objects and CurrentItem can be set.
        /// </summary>
        public ShellSection CurrentItem => section ??= new ShellSection(Items[0]);
    }

    public class FlyoutItem : ShellItem
    {
    }

    public class ShellContent : Element
    {
        public DataTemplate ContentTemplate { get { return Get<DataTemplate>(); } set { Set(value); } }
    }

    public class ShellSection : Element, IShellSectionController, INavigation
    {
        private readonly List<Page> stack = new List<Page>();

        internal ShellSection(ShellContent content)
        {
            stack.Add((Page)content.ContentTemplate.CreateContent());
        }

        public Page PresentedPage => stack.Last();
        public IReadOnlyList<Page> NavigationStack => stack;

        public Task PopToRootAsync()
        {
            return Shell.Current.Show(() => stack.RemoveRange(1, stack.Count - 1));
        }

        internal List<string> Routes => stack.Skip(1).Select(Routing.GetRoute).ToList();

        internal void Push(Page page)
        {
            stack.Add(page);
        }

        internal void PopTo(int count)
        {
            stack.RemoveRange(count, stack.Count - count);
        }
    }

    [ContentProperty("Items")]
    public class Shell : Page
    {
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(Shell), null, propertyChanged: (b, o, n) => ((Element)b).Adopt((View)n));
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        private ShellItem currentItem;
        private Page appeared;

        public Shell()
        {
            Items = Collection<Element>();
        }

        public static Shell Current => Application.Current?.MainPage as Shell;
        public IList<Element> Items { get; }
        public DataTemplate ItemTemplate { get { return Get<DataTemplate>(); } set { Set(value); } }
        public DataTemplate MenuItemTemplate { get { return Get<DataTemplate>(); } set { Set(value); } }
        public DataTemplate FlyoutFooterTemplate { get { return Get<DataTemplate>(); } set { Set(value); } }
        public bool FlyoutIsPresented { get { return Get<bool>(); } set { Set(value); } }
        public Color ForegroundColor { get { return Get(Color.Default); } set { Set(value); } }
        public Color FlyoutBackgroundColor { get { return Get(Color.Default); } set { Set(value); } }

        public ShellItem CurrentItem
        {
            get { return currentItem ??= Items.OfType<ShellItem>().First(); }
            set { Show(() => currentItem = value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => Items;

        // "//item/route/route", "route/route" (pushed on the routes it repeats from the top of the stack) or "..", with "?key=value&..." for the last page
        public Task GoToAsync(string state)
        {
            var parts = state.Split('?');
            var segments = parts[0].Split('/').Where(s => s.Length > 0).ToList();
            var section = CurrentItem.CurrentItem;
            var kept = 0;
            if (parts[0].StartsWith("/"))
            {
                currentItem = Items.OfType<ShellItem>().First(i => i.Route == segments[0]);
                section = currentItem.CurrentItem;
                segments.RemoveAt(0);
                var routes = section.Routes;
                while (kept < segments.Count && kept < routes.Count && routes[kept] == segments[kept])
                {
                    kept++;
                }
                section.PopTo(kept + 1);
            }
            else if (parts[0] == "..")
            {
                segments.Clear();
                section.PopTo(section.NavigationStack.Count - 1);
            }
            else
            {
                var routes = section.Routes;
                kept = segments.Count - 1;
                while (kept > 0 && !routes.Skip(routes.Count - kept).SequenceEqual(segments.Take(kept)))
                {
                    kept--;
                }
            }
            for (var i = kept; i < segments.Count; i++)
            {
                section.Push(Routing.Create(segments, i));
            }
            if (parts.Length > 1 && section.PresentedPage.BindingContext is IQueryAttributable attributable)
            {
                attributable.ApplyQueryAttributes(parts[1].Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""));
            }
            return Show(() => { });
        }

        // changes what is shown, then tells the page that is shown now that it appears
        internal Task Show(Action change)
        {
            change();
            var presented = CurrentItem.CurrentItem.PresentedPage;
            // The page that stops being shown gets no call here, whereas Xamarin.Forms calls its
            // OnDisappearing.
            if (presented != appeared)
            {
                appeared = presented;
                presented.SendAppearing();
            }
            return Task.CompletedTask;
        }
    }
}
