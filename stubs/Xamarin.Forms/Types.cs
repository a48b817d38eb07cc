// Stand-in for Xamarin.Forms (not served here): the value types that the app and its XAML set.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum StackOrientation { Vertical, Horizontal }
    public enum TextAlignment { Start, Center, End }
    public enum FontAttributes { None, Bold, Italic }
    public enum TextTransform { Default, Uppercase }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum SeparatorVisibility { Default, None }
    public enum ReturnType { Default, Done }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum LayoutAlignment { Start, Center, End, Fill }

    public enum AbsoluteLayoutFlags { None, All }

    public readonly record struct Color(double R, double G, double B, double A)
    {
        public static Color Default { get; } = new Color(-1, -1, -1, -1);
        public static Color Transparent { get; } = new Color(1, 1, 1, 0);
        public static Color Black { get; } = new Color(0, 0, 0, 1);
        public static Color White { get; } = new Color(1, 1, 1, 1);
        public static Color Blue { get; } = new Color(0, 0, 1, 1);

        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            // A four-digit #ARGB value is not expanded here, and text that is not hex throws,
            // whereas Xamarin.Forms expands #ARGB and returns Color.Default for text it cannot
            // read.
            var argb = uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber);
            return new Color((argb >> 16 & 255) / 255.0, (argb >> 8 & 255) / 255.0, (argb & 255) / 255.0, (argb >> 24) / 255.0);
        }

        public static Color Parse(string value)
        {
            // Only hex is read, so named colors such as Red, which the Xamarin.Forms converter
            // accepts, throw here.
            return FromHex(value);
        }
    }

    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
        {
        }

        public static Thickness Parse(string value)
        {
            var n = value.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
        }
    }

    public readonly record struct Rectangle(double X, double Y, double Width, double Height)
    {
        public static Rectangle Parse(string value)
        {
            var n = value.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return new Rectangle(n[0], n[1], n[2], n[3]);
        }
    }

    public readonly record struct Font(string FontFamily)
    {
        public static Font Parse(string value)
        {
            return new Font(value);
        }
    }

    public readonly record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute)
        {
        }

        public static GridLength Star { get; } = new GridLength(1, GridUnitType.Star);
        public static GridLength Auto { get; } = new GridLength(1, GridUnitType.Auto);

        public static GridLength Parse(string value)
        {
            if (value.Equals("auto", StringComparison.OrdinalIgnoreCase))
            {
                return Auto;
            }
            if (value.EndsWith("*"))
            {
                return new GridLength(value == "*" ? 1 : double.Parse(value.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            }
            return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
        }
    }

    public readonly record struct LayoutOptions(LayoutAlignment Alignment, bool Expands)
    {
        public static LayoutOptions Center { get; } = new LayoutOptions(LayoutAlignment.Center, false);
        public static LayoutOptions End { get; } = new LayoutOptions(LayoutAlignment.End, false);
        public static LayoutOptions Fill { get; } = new LayoutOptions(LayoutAlignment.Fill, false);
        public static LayoutOptions StartAndExpand { get; } = new LayoutOptions(LayoutAlignment.Start, true);
        public static LayoutOptions CenterAndExpand { get; } = new LayoutOptions(LayoutAlignment.Center, true);
        public static LayoutOptions EndAndExpand { get; } = new LayoutOptions(LayoutAlignment.End, true);
        public static LayoutOptions FillAndExpand { get; } = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
    }

    public class ImageSource
    {
        public string File { get; private set; }

        public static ImageSource FromFile(string file)
        {
            return new ImageSource { File = file };
        }

        public static implicit operator ImageSource(string source)
        {
            return source == null ? null : FromFile(source);
        }

        public override string ToString()
        {
            return File;
        }
    }

    public class Command : ICommand
    {
        private readonly Action<object> execute;

        public Command(Action execute) : this(o => execute())
        {
        }

        public Command(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// No canExecute function can be given in this stub, so this is always true and
        /// CanExecuteChanged is never raised; Xamarin.Forms also has constructors that take one.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute((T)o))
        {
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class WebNavigatingEventArgs : EventArgs
    {
        public WebNavigatingEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
        public bool Cancel { get; set; }
    }
}
