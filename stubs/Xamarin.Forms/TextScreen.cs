// Stand-in for Xamarin.Forms (not served here): the phone's display and touch as a text screen, and the main thread's loop.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// The real Forms.Init takes the platform's activity and sets up the renderers; this one
        /// takes nothing and only makes a MainThread the current thread's SynchronizationContext,
        /// which TextScreen.Run later casts back and would fail without.
        /// </summary>
        public static void Init()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThread());
        }
    }

    // runs what the app posts to the main thread; idle once nothing is queued and no async void method is still running
    internal sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int running;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref running);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref running);
            queue.Add(() => { });
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// On a device the UI thread's loop runs all the time; here posted work, await
        /// continuations included, runs only inside this call, so code that awaits has its
        /// continuation happen only once RunUntilIdle is called again.
        /// </summary>
        public void RunUntilIdle()
        {
            while (queue.TryTake(out var work, Volatile.Read(ref running) > 0 ? Timeout.Infinite : 0))
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // where the phone would report a crash, the text screen says what was thrown and goes on
                    Console.WriteLine($"! {e.GetType().Name}: {e.Message}");
                }
            }
        }
    }

    public static class TextScreen
    {
        private static readonly List<(Action Tap, Action<string> Type)> targets = new List<(Action, Action<string>)>();

        // prints the screen, then for each line: "n" taps element n, "n text" types into it, "menu" shows the flyout, "back" goes back
        public static void Run(TextReader input)
        {
            var mainThread = (MainThread)SynchronizationContext.Current;
            mainThread.RunUntilIdle();
            Print();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Handle(line);
                mainThread.RunUntilIdle();
                Print();
            }
        }

        private static void Handle(string line)
        {
            var shell = Shell.Current;
            var space = line.IndexOf(' ');
            if (line.Trim() == "menu")
            {
                shell.FlyoutIsPresented = true;
            }
            else if (line.Trim() == "back")
            {
                if (shell.FlyoutIsPresented)
                {
                    shell.FlyoutIsPresented = false;
                }
                else if (shell.Navigation.NavigationStack.Count > 1)
                {
                    shell.GoToAsync("..");
                }
            }
            else if (int.TryParse(space < 0 ? line : line.Substring(0, space), out var n) && n > 0 && n <= targets.Count)
            {
                if (space < 0)
                {
                    targets[n - 1].Tap();
                }
                else
                {
                    targets[n - 1].Type?.Invoke(line.Substring(space + 1));
                }
            }
        }

        private static void Print()
        {
            targets.Clear();
            var shell = Shell.Current;
            if (shell.FlyoutIsPresented)
            {
                Console.WriteLine("== menu");
                foreach (var item in shell.Items)
                {
                    var selected = item as ShellItem;
                    Target((item as MenuItem)?.Text ?? selected.Title, () =>
                    {
                        shell.FlyoutIsPresented = false;
                        if (selected != null)
                        {
                            shell.CurrentItem = selected;
                        }
                        (item as MenuItem)?.Activate();
                    });
                }
                var footer = (View)shell.FlyoutFooterTemplate.CreateContent();
                footer.BindingContext = shell.BindingContext;
                Visit(footer);
                return;
            }
            // Unlike a device, which renders any page, only a ContentPage can be shown here; any
            // other presented page makes this cast throw.
            var page = (ContentPage)shell.CurrentItem.CurrentItem.PresentedPage;
            var titleView = (View)page.GetValue(Shell.TitleViewProperty);
            Console.WriteLine("== " + (titleView != null ? Inline(titleView) : page.Title ?? (shell.Navigation.NavigationStack.Count == 1 ? shell.CurrentItem.Title : "")));
            Visit(page.Content);
        }

        private static void Target(string text, Action tap, Action<string> type = null)
        {
            targets.Add((tap, type));
            Console.WriteLine($"[{targets.Count}] {text}");
        }

        private static void Visit(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            switch (element)
            {
                case View view when tap != null:
                    Target(Inline(view), () => tap.SendTapped(view));
                    break;
                case Label label:
                    Console.WriteLine(Text(label));
                    break;
                case Image image when image.Source != null:
                    Console.WriteLine($"({image.Source})");
                    break;
                case Button button:
                    Target(button.Text, button.SendClicked);
                    break;
                case ImageButton imageButton:
                    Target(imageButton.Source?.ToString(), imageButton.SendClicked);
                    break;
                case Entry entry:
                    Target($"entry: {entry.Text}{(entry.BackgroundColor != Color.Default ? " (!)" : "")}", () => { }, text => entry.Text = text);
                    break;
                case Picker picker:
                    var labels = picker.ItemLabels.ToList();
                    Target($"picker: {(picker.SelectedIndex >= 0 ? labels[picker.SelectedIndex] : "")} ({string.Join("|", labels)})", () => { }, text => picker.SelectedIndex = labels.IndexOf(text));
                    break;
                case SearchBar searchBar:
                    Target($"search: {searchBar.Text}", searchBar.SendSearchButtonPressed, text =>
                    {
                        searchBar.Text = text;
                        searchBar.SendSearchButtonPressed();
                    });
                    break;
                case WebView webView:
                    VisitWebView(webView);
                    break;
                case ListView listView:
                    VisitListView(listView);
                    break;
                default:
                    foreach (var child in element.LogicalChildren.OfType<Element>())
                    {
                        Visit(child);
                    }
                    break;
            }
        }

        private static void VisitListView(ListView listView)
        {
            var groups = listView.IsGroupingEnabled ? listView.ItemsSource.Cast<object>() : new object[] { listView.ItemsSource };
            foreach (var group in groups)
            {
                if (listView.IsGroupingEnabled)
                {
                    Console.WriteLine("# " + Inline(Cell(listView, listView.GroupHeaderTemplate, group).View));
                }
                var index = 0;
                foreach (var item in (IEnumerable)group)
                {
                    var cell = Cell(listView, listView.ItemTemplate, item);
                    var itemIndex = index++;
                    if (Descendants(cell.View).Any(e => e is Button))
                    {
                        Visit(cell.View);
                    }
                    else
                    {
                        Target(Inline(cell.View), () => listView.SendItemTapped(group, item, itemIndex));
                    }
                    foreach (var action in cell.ContextActions)
                    {
                        Target(action.Text, action.Activate);
                    }
                }
            }
        }

        private static ViewCell Cell(ListView listView, DataTemplate template, object context)
        {
            var cell = (ViewCell)template.CreateContent();
            cell.Parent = listView;
            cell.BindingContext = context;
            return cell;
        }

        private static void VisitWebView(WebView webView)
        {
            var html = (webView.Source as HtmlWebViewSource)?.Html ?? "";
            html = Regex.Replace(html, "<(head|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var links = Regex.Matches(html, "<a\\s[^>]*href=[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase).Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();
            var text = Regex.Replace(html, "</?(p|div|br|li|h\\d|ul|ol|body|html)[^>]*>", "\n", RegexOptions.IgnoreCase);
            foreach (var line in WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", "")).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                Console.WriteLine(line);
            }
            foreach (var link in links)
            {
                Target("link: " + link, () => webView.SendNavigating(link));
            }
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            return element.LogicalChildren.OfType<Element>().SelectMany(c => Descendants(c).Prepend(c));
        }

        // the visible labels and images of a part of the screen, in one line
        private static string Inline(Element element)
        {
            return string.Join(" ", Descendants(element).Prepend(element)
                .Where(e => !(e is VisualElement v) || v.IsVisible)
                .Select(e => e is Label label ? Text(label) : e is Image image && image.Source != null ? $"({image.Source})" : null)
                .Where(t => !string.IsNullOrEmpty(t)));
        }

        private static string Text(Label label)
        {
            return label.TextTransform == TextTransform.Uppercase ? label.Text?.ToUpper() : label.Text;
        }
    }
}
