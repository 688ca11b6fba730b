// Stand-in for the phone's Xamarin.Forms renderer: what the visible page shows, as lines of text (with each view's x:Name), and where a tap lands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using ZXing.Net.Mobile.Forms;

namespace Phone
{
    public class PhoneException : Exception
    {
        public PhoneException(string message) : base(message)
        {
        }
    }

    // One thing on the screen: a view, a toolbar item or a list's item row (Owner and Index set).
    class Shown
    {
        public Element View;
        public string Name;
        public string Text;
        public string Line;
        public int Depth;
        public Element Owner;
        public int Index;
    }

    static class Display
    {
        const int MostItems = 30;
        static readonly MethodInfo nameOf = typeof(NameScope).GetMethod("NameOf", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> realised = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        // The pages on the screen, outermost first: a modal page on top, else the main page; a flyout's menu and detail; a navigation page's current page.
        public static List<Page> Chain(Application app)
        {
            var pages = new List<Page>();
            Page page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                pages.Add(page);
                if (page is FlyoutPage flyout)
                {
                    if (flyout.Flyout != null)
                    {
                        pages.Add(flyout.Flyout);
                    }
                    page = flyout.Detail;
                }
                else
                {
                    page = (page as IPageContainer<Page>)?.CurrentPage;
                }
            }
            return pages;
        }

        public static string Print(Application app)
        {
            var text = new StringBuilder();
            Page page = Chain(app).LastOrDefault();
            if (page == null)
            {
                return "(no page)";
            }
            text.AppendLine($"=== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title)} ===");
            foreach (Shown shown in Walk(page).Where(s => s.Line != null))
            {
                text.Append(' ', 2 * shown.Depth).AppendLine(shown.Line.Replace("\n", "\n" + new string(' ', 2 * shown.Depth + 2)));
            }
            if (app.MainPage is FlyoutPage flyout && flyout.Flyout != null)
            {
                List<Shown> menu = Walk(flyout.Flyout);
                var rows = menu.Where(s => s.Owner != null).Select(row => row.Index + " " + string.Join(" ", menu.SkipWhile(s => s != row).Skip(1)
                    .TakeWhile(s => s.Owner == null).Where(s => s.View is Label && !string.IsNullOrWhiteSpace(s.Text)).Select(s => s.Text.Trim())));
                text.AppendLine("menu: " + string.Join(" | ", rows));
            }
            return text.ToString().TrimEnd();
        }

        // Everything the page shows, in screen order.
        public static List<Shown> Walk(Page page)
        {
            var names = new Dictionary<Element, string>();
            for (Type type = page.GetType(); type != typeof(Page); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(page) is Element element && !names.ContainsKey(element))
                    {
                        names[element] = field.Name;
                    }
                }
            }
            var shown = new List<Shown>();
            foreach (ToolbarItem item in page.ToolbarItems)
            {
                Add(shown, names, item, 0);
            }
            if (NavigationPage.GetTitleView(page) is View title)
            {
                Add(shown, names, title, 0);
            }
            Add(shown, names, page, 0);
            return shown;
        }

        static void Add(List<Shown> shown, Dictionary<Element, string> names, Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            string name = Name(element, names);
            string text = Describe(element);
            bool tappable = Gesture(element) != null;
            if (!string.IsNullOrEmpty(text) || tappable || name != null && element is Label)
            {
                string state = (element is VisualElement { Scale: not 1 } zoomed ? $" (x{zoomed.Scale.ToString(CultureInfo.InvariantCulture)})" : "") + (Disabled(element) ? " (disabled)" : "") + (tappable ? " (tap)" : "");
                shown.Add(new Shown { View = element, Name = name, Text = text, Depth = depth, Line = $"{element.GetType().Name}{(name == null ? "" : " " + name)}: {text}{state}" });
            }
            switch (element)
            {
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < Math.Min(cells.Count, MostItems); i++)
                    {
                        Cell cell = cells[i];
                        shown.Add(new Shown { View = cell, Owner = list, Index = i, Depth = depth + 1, Line = $"#{i}" });
                        Add(shown, names, cell is ViewCell viewCell ? viewCell.View : cell, depth + 2);
                    }
                    More(shown, cells.Count, depth);
                    return;
                case ItemsView items:
                    var all = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    for (int i = 0; i < Math.Min(all.Count, MostItems); i++)
                    {
                        View content = Realise(items, all[i]);
                        shown.Add(new Shown { View = content, Owner = items, Index = i, Depth = depth + 1, Line = content == null ? $"#{i} {all[i]}" : $"#{i}" });
                        if (content != null)
                        {
                            Add(shown, names, content, depth + 2);
                        }
                    }
                    More(shown, all.Count, depth);
                    return;
                case Map map:
                    foreach (Pin pin in map.Pins)
                    {
                        shown.Add(new Shown { Depth = depth + 1, Line = $"pin: {pin.Label}, {pin.Address} ({pin.Position.Latitude}, {pin.Position.Longitude})" });
                    }
                    return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                Add(shown, names, child, depth);
            }
        }

        static void More(List<Shown> shown, int count, int depth)
        {
            if (count > MostItems)
            {
                shown.Add(new Shown { Depth = depth + 1, Line = $"(... {count - MostItems} more)" });
            }
        }

        // A CollectionView's or CarouselView's item, made from its template once and kept.
        static View Realise(ItemsView items, object item)
        {
            // Each item keeps one view for as long as the ItemsView lives, where Android's
            // CollectionView reuses views between items as the list scrolls.
            Dictionary<object, View> made = realised.GetOrCreateValue(items);
            if (made.TryGetValue(item, out View content))
            {
                return content;
            }
            DataTemplate template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
            content = template?.CreateContent() as View;
            if (content != null)
            {
                content.BindingContext = item;
                items.AddLogicalChild(content);
                made[item] = content;
            }
            return content;
        }

        // x:Name from the XAML name scopes (the page's and each item template's), else the page's field holding the view.
        static string Name(Element element, Dictionary<Element, string> names)
        {
            for (Element scope = element; scope != null; scope = scope.Parent)
            {
                if (NameScope.GetNameScope(scope) is NameScope nameScope && nameOf.Invoke(nameScope, new object[] { element }) is string name)
                {
                    return name;
                }
            }
            return names.TryGetValue(element, out string field) ? field : null;
        }

        static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                case Button button:
                    return $"[{button.Text}]";
                case ImageButton button:
                    return $"[{Source(button.Source)}]";
                case ToolbarItem item:
                    return $"[{(string.IsNullOrEmpty(item.Text) ? Source(item.IconImageSource) : item.Text)}]";
                case Entry entry:
                    return $"\"{entry.Text}\"" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : $" ({entry.Placeholder})");
                case InputView input:
                    return $"\"{input.Text}\"";
                case Switch toggle:
                    return toggle.IsToggled ? "on" : "off";
                case Picker picker:
                    return $"\"{picker.SelectedItem}\" ({picker.Title}: {string.Join(" | ", picker.Items.Select((item, i) => i + " " + item))})";
                case ZXingBarcodeImageView code:
                    return "QR " + code.BarcodeValue;
                case Image image:
                    return Source(image.Source);
                case ZXingScannerView scanner:
                    return scanner.IsScanning ? "camera scanning" : "camera off";
                case Map map:
                    return $"{map.Pins.Count} pins" + (map.VisibleRegion == null ? "" : $", centre {map.VisibleRegion.Center.Latitude}, {map.VisibleRegion.Center.Longitude}, {map.VisibleRegion.Radius.Kilometers} km");
                case ListView list:
                    return $"{((ITemplatedItemsView<Cell>)list).TemplatedItems.Count} items";
                case ItemsView items:
                    return $"{items.ItemsSource?.Cast<object>().Count() ?? 0} items";
                case WebView web:
                    return web.Source is UrlWebViewSource url ? url.Url : "html page";
                case TextCell cell:
                    return cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " / " + cell.Detail);
                default:
                    return null;
            }
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case null:
                    return null;
                default:
                    return source.GetType().Name;
            }
        }

        // By x:Name, else by the text shown (a button's, a label's, a toolbar item's) or the view's type; "TEXT #N" is its N-th match (from 0).
        public static Shown Find(Page page, string key)
        {
            List<Shown> shown = Walk(page);
            Shown found = shown.FirstOrDefault(s => s.Name == key);
            int n = 0;
            int mark = key.LastIndexOf(" #");
            if (found == null && mark > 0 && int.TryParse(key.Substring(mark + 2), out n))
            {
                key = key.Substring(0, mark);
            }
            return found ?? shown.Where(s => s.Text?.Trim() == key || s.Text?.Trim() == $"[{key}]" || s.View?.GetType().Name == key).ElementAtOrDefault(n)
                ?? throw new PhoneException($"nothing named or showing \"{key}\"");
        }

        public static Element Named(Page page, string name) => Find(page, name).View;

        public static Action Tap(Page page, string key)
        {
            Shown shown = Find(page, key);
            List<Shown> rows = Walk(page).Where(s => s.Owner != null).ToList();
            if (Disabled(shown.View))
            {
                return () => { };
            }
            Action touch = Touch(shown, rows, key);
            // A carousel shows one item at a time: the person swipes to the item they tap in.
            for (Element element = shown.View; element != null; element = element.Parent)
            {
                if (rows.FirstOrDefault(r => r.View == element && r.Owner is CarouselView) is Shown slide)
                {
                    Action swipe = Pick(slide);
                    return () =>
                    {
                        swipe();
                        touch();
                    };
                }
            }
            return touch;
        }

        static bool Disabled(Element element) => element is VisualElement visual && !visual.IsEnabled || element is MenuItem item && !item.IsEnabled;

        // A view's tap gesture, or one on a span of its text (a link in a label).
        static TapGestureRecognizer Gesture(Element element) => (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault()
            ?? (element as Label)?.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>().FirstOrDefault();

        static Action Touch(Shown shown, List<Shown> rows, string key)
        {
            switch (shown.View)
            {
                case IButtonController button:
                    // Only Clicked is sent here; a real touch sends Pressed and Released as well.
                    return button.SendClicked;
                case ToolbarItem item:
                    return ((IMenuItemController)item).Activate;
            }
            for (Element element = shown.View; element != null; element = element.Parent)
            {
                if (element is View view && Gesture(view) is TapGestureRecognizer gesture)
                {
                    // The first tap recognizer fires on one tap here, even one whose
                    // NumberOfTapsRequired asks for more, which a real single tap would not fire.
                    return () => gesture.SendTapped(view);
                }
                if (rows.FirstOrDefault(r => r.View == element) is Shown row)
                {
                    return Pick(row);
                }
            }
            throw new PhoneException($"\"{key}\" cannot be tapped");
        }

        // A swipe on a list: down to its end (an ItemsView then asks for more items), or "up" at its top, pulling the RefreshView around it.
        public static Action Scroll(Element list, bool up)
        {
            for (Element element = list; up && element != null; element = element.Parent)
            {
                if (element is RefreshView refresh)
                {
                    // This refreshes even a disabled RefreshView, which a real pull does not.
                    return () => refresh.IsRefreshing = true;
                }
            }
            if (!up && list is ItemsView items)
            {
                // Sent whatever RemainingItemsThreshold is, even its default -1, which on the
                // platform turns the event off.
                return items.SendRemainingItemsThresholdReached;
            }
            return () => { };
        }

        // A pinch as the platform's handler sends it to the nearest recognizer from the view up: started at the view's centre, one update with scale, ended.
        public static Action Pinch(Element element, double scale)
        {
            for (; element != null; element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<PinchGestureRecognizer>().FirstOrDefault() is IPinchGestureController pinch)
                {
                    return () =>
                    {
                        pinch.SendPinchStarted(view, new Point(0.5, 0.5));
                        pinch.SendPinch(view, scale, new Point(0.5, 0.5));
                        pinch.SendPinchEnded(view);
                    };
                }
            }
            return null;
        }

        // Item INDEX of a list: a ListView row tap (ItemSelected and ItemTapped), a CollectionView's selection.
        public static Action Select(Page page, Element list, int index)
        {
            Shown row = Walk(page).FirstOrDefault(s => s.Owner == list && s.Index == index) ?? throw new PhoneException($"no item {index} in the list");
            return Pick(row);
        }

        static Action Pick(Shown row)
        {
            switch (row.Owner)
            {
                case ListView list:
                    return () => list.NotifyRowTapped(row.Index, (Cell)row.View);
                case CarouselView carousel:
                    return () => carousel.CurrentItem = carousel.ItemsSource.Cast<object>().ElementAt(row.Index);
                case SelectableItemsView items:
                    // The item is set as SelectedItem even when SelectionMode is None, where a
                    // real tap selects nothing.
                    return () => items.SelectedItem = items.ItemsSource.Cast<object>().ElementAt(row.Index);
                default:
                    return () => { };
            }
        }
    }
}
