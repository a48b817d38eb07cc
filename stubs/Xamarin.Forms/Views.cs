// Stand-in for Xamarin.Forms (not served here): the views and layouts that the app and its XAML use, holding their state, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class VisualElement : Element
    {
        public VisualElement()
        {
            Behaviors = new BehaviorCollection(this);
        }

        public bool IsVisible { get { return Get(true); } set { Set(value); } }
        public Color BackgroundColor { get { return Get(Color.Default); } set { Set(value); } }
        public double HeightRequest { get { return Get(-1.0); } set { Set(value); } }
        public double WidthRequest { get { return Get(-1.0); } set { Set(value); } }
        public double Rotation { get { return Get<double>(); } set { Set(value); } }
        public IList<Behavior> Behaviors { get; }

        public Style Style
        {
            get { return Get<Style>(); }
            set
            {
                Set(value);
                // The setters are copied onto the element once, when the style is set; replacing
                // or clearing the style leaves the earlier values in place here, whereas
                // Xamarin.Forms takes the old style's values off.
                value?.ApplyTo(this);
            }
        }

        private class BehaviorCollection : ObservableCollection<Behavior>
        {
            private readonly VisualElement owner;

            public BehaviorCollection(VisualElement owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Removing a behavior calls no OnDetachingFrom here, while Xamarin.Forms calls it when
            /// the behavior is removed.
            /// </summary>
            protected override void InsertItem(int index, Behavior item)
            {
                base.InsertItem(index, item);
                item.AttachTo(owner);
            }
        }
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = Collection<IGestureRecognizer>();
        }

        public Thickness Margin { get { return Get<Thickness>(); } set { Set(value); } }
        public LayoutOptions HorizontalOptions { get { return Get(LayoutOptions.Fill); } set { Set(value); } }
        public LayoutOptions VerticalOptions { get { return Get(LayoutOptions.Fill); } set { Set(value); } }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get { return Get<Thickness>(); } set { Set(value); } }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() : this(new ElementCollection<T>())
        {
        }

        private protected Layout(ElementCollection<T> children)
        {
            children.Owner = this;
            Children = children;
        }

        public ElementCollection<T> Children { get; }

        internal override IEnumerable<BindableObject> LogicalChildren => Children.Cast<BindableObject>();
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get { return Get<StackOrientation>(); } set { Set(value); } }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), default(Rectangle));
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);

        public Grid() : base(new GridChildren())
        {
        }

        public new GridChildren Children => (GridChildren)base.Children;
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public double ColumnSpacing { get { return Get(6.0); } set { Set(value); } }

        public class GridChildren : ElementCollection<View>
        {
            public void Add(View view, int left, int top)
            {
                view.SetValue(ColumnProperty, left);
                view.SetValue(RowProperty, top);
                Add(view);
            }
        }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public View Content
        {
            get { return Get<View>(); }
            set { SetChild(value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => new[] { Content };
    }

    public class ScrollView : ContentView
    {
    }

    public class Frame : ContentView
    {
        public float CornerRadius { get { return Get(-1f); } set { Set(value); } }
        public bool HasShadow { get { return Get(true); } set { Set(value); } }
        public Color BorderColor { get { return Get(Color.Default); } set { Set(value); } }
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Label), Color.Default);

        public string Text { get { return Get<string>(); } set { Set(value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return Get(14.0); } set { Set(value); } }
        public FontAttributes FontAttributes { get { return Get<FontAttributes>(); } set { Set(value); } }
        public TextAlignment HorizontalTextAlignment { get { return Get<TextAlignment>(); } set { Set(value); } }
        public TextAlignment VerticalTextAlignment { get { return Get<TextAlignment>(); } set { Set(value); } }
        public TextTransform TextTransform { get { return Get(TextTransform.Default); } set { Set(value); } }
        public Thickness Padding { get { return Get<Thickness>(); } set { Set(value); } }
    }

    public class Button : View
    {
        public string Text { get { return Get<string>(); } set { Set(value); } }
        public Color TextColor { get { return Get(Color.Default); } set { Set(value); } }
        public ICommand Command { get { return Get<ICommand>(); } set { Set(value); } }
        public object CommandParameter { get { return Get<object>(); } set { Set(value); } }

        public event EventHandler Clicked;

        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(CommandParameter);
        }
    }

    public class ImageButton : View
    {
        public ImageSource Source { get { return Get<ImageSource>(); } set { Set(value); } }

        public event EventHandler Clicked;

        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public ImageSource Source { get { return Get<ImageSource>(); } set { Set(value); } }
        public Aspect Aspect { get { return Get<Aspect>(); } set { Set(value); } }
    }

    public class BoxView : View
    {
    }

    public class Entry : View
    {
        public string Text { get { return Get<string>(); } set { Set(value); } }
        public Keyboard Keyboard { get { return Get(Keyboard.Default); } set { Set(value); } }
        public ReturnType ReturnType { get { return Get<ReturnType>(); } set { Set(value); } }
    }

    public class SearchBar : View
    {
        public string Text { get { return Get<string>(); } set { Set(value); } }

        public event EventHandler SearchButtonPressed;

        internal void SendSearchButtonPressed()
        {
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Picker : View
    {
        public IList ItemsSource { get { return Get<IList>(); } set { Set(value); } }
        public BindingBase ItemDisplayBinding { get { return Get<BindingBase>(); } set { Set(value); } }
        public int SelectedIndex { get { return Get(-1); } set { Set(value); } }
        /// <summary>
        /// Read-only and derived from SelectedIndex here; in Xamarin.Forms SelectedItem can also be
        /// set.
        /// </summary>
        public object SelectedItem => SelectedIndex >= 0 && SelectedIndex < ItemsSource?.Count ? ItemsSource[SelectedIndex] : null;
        public Color TextColor { get { return Get(Color.Default); } set { Set(value); } }

        internal IEnumerable<string> ItemLabels => ItemsSource.Cast<object>().Select(item => ((Binding)ItemDisplayBinding)?.Evaluate(item)?.ToString() ?? item.ToString());
    }

    public class WebViewSource : BindableObject
    {
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get { return Get<string>(); } set { Set(value); } }
    }

    public class WebView : View
    {
        public WebViewSource Source
        {
            get { return Get<WebViewSource>(); }
            set { SetChild(value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => new[] { Source };

        public event EventHandler<WebNavigatingEventArgs> Navigating;

        internal void SendNavigating(string url)
        {
            // The arguments are dropped once the handlers return, so a handler that sets Cancel
            // changes nothing here; in Xamarin.Forms setting Cancel stops the navigation.
            Navigating?.Invoke(this, new WebNavigatingEventArgs(url));
        }
    }

    public class ListView : View
    {
        public IEnumerable ItemsSource { get { return Get<IEnumerable>(); } set { Set(value); } }
        public DataTemplate ItemTemplate { get { return Get<DataTemplate>(); } set { Set(value); } }
        public DataTemplate GroupHeaderTemplate { get { return Get<DataTemplate>(); } set { Set(value); } }
        public bool IsGroupingEnabled { get { return Get<bool>(); } set { Set(value); } }
        public bool HasUnevenRows { get { return Get<bool>(); } set { Set(value); } }
        public SeparatorVisibility SeparatorVisibility { get { return Get<SeparatorVisibility>(); } set { Set(value); } }

        public object SelectedItem
        {
            get { return Get<object>(); }
            set
            {
                if (!Equals(SelectedItem, value))
                {
                    Set(value);
                    // Always reports index -1 here; Xamarin.Forms passes the item's position in
                    // the list.
                    ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value, -1));
                }
            }
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        internal void SendItemTapped(object group, object item, int index)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(group, item, index));
        }
    }

    public class Cell : Element
    {
        public Cell()
        {
            ContextActions = Collection<MenuItem>();
        }

        public IList<MenuItem> ContextActions { get; }

        internal override IEnumerable<BindableObject> LogicalChildren => ContextActions;
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View
        {
            get { return Get<View>(); }
            set { SetChild(value); }
        }

        internal override IEnumerable<BindableObject> LogicalChildren => base.LogicalChildren.Append(View);
    }

    public class MenuItem : Element
    {
        public string Text { get { return Get<string>(); } set { Set(value); } }
        public ImageSource IconImageSource { get { return Get<ImageSource>(); } set { Set(value); } }
        public ICommand Command { get { return Get<ICommand>(); } set { Set(value); } }
        public object CommandParameter { get { return Get<object>(); } set { Set(value); } }
        public bool IsDestructive { get { return Get<bool>(); } set { Set(value); } }

        public event EventHandler Clicked;

        internal void Activate()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(CommandParameter);
        }
    }

    public interface IGestureRecognizer
    {
    }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public ICommand Command { get { return Get<ICommand>(); } set { Set(value); } }
        public object CommandParameter { get { return Get<object>(); } set { Set(value); } }
        public int NumberOfTapsRequired { get { return Get(1); } set { Set(value); } }

        public event EventHandler Tapped;

        /// <summary>
        /// NumberOfTapsRequired is not checked, so one call raises the tap whatever its value,
        /// while Xamarin.Forms waits for that many taps.
        /// </summary>
        internal void SendTapped(View view)
        {
            Tapped?.Invoke(view, EventArgs.Empty);
            Command?.Execute(CommandParameter);
        }
    }

    public abstract class Behavior : BindableObject
    {
        internal abstract void AttachTo(BindableObject bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        internal override void AttachTo(BindableObject bindable)
        {
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    public class DataTemplate
    {
        private readonly Func<object> loadTemplate;

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public DataTemplate(Func<object> loadTemplate)
        {
            this.loadTemplate = loadTemplate;
        }

        public object CreateContent()
        {
            return loadTemplate();
        }
    }

    public class NavigationPage
    {
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
    }

    public static class ListView
    {
        public static readonly BindableProperty RowAnimationsEnabledProperty = BindableProperty.CreateAttached("RowAnimationsEnabled", typeof(bool), typeof(ListView), true);
    }
}
