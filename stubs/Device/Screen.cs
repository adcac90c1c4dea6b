// Stand-in for the phone's screen: what the shown activity, the notification shade and an open dialog show, as
// numbered lines of text, and the touches and keys that reach them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using NativeView = Android.Views.View;
using NativeViewGroup = Android.Views.ViewGroup;

namespace NorreNex.Device
{
    /// <summary>
    /// Builds a fresh snapshot on every read. It covers the current activity's pages, the
    /// notification shade and any open alert, as Line entries whose text delegates Format evaluates
    /// later. Numbered targets carry the tap, type and enter actions that commands reach by number.
    /// Unlike a real touchscreen, a touch that could not happen is refused with an error string
    /// instead of being silently ignored. This covers a disabled button or toolbar item, a target
    /// outside an open dialog, and a target without that action.
    /// </summary>
    public sealed class Screen
    {
        sealed class Line
        {
            public string Indent;
            public Func<string> Text;
            public bool Numbered;
            public bool Modal; // reachable while a dialog is open: the dialog's buttons and the notification shade
            public Func<string> Tap;
            public Action<string> Type;
            public Action Enter;
        }

        readonly List<Line> lines = new List<Line>();
        readonly List<Line> targets = new List<Line>();
        FormsAppCompatActivity activity;
        bool dialog;
        Action dismiss;

        public int Count => targets.Count;

        /// <summary>Reads the screen (main thread). Adapters' rows are made here; Format reads them on the next turn.</summary>
        public static Screen Build()
        {
            var screen = new Screen { activity = ActivityThread.CurrentActivity as FormsAppCompatActivity };
            screen.BuildActivity();
            screen.BuildShade();
            screen.BuildDialog();
            if (Platform.OpenedUri != null)
                screen.Plain("--- uri " + Quote(Platform.OpenedUri));
            return screen;
        }

        public string Format()
        {
            var text = new StringBuilder("=== schermo\n");
            foreach (var line in lines)
            {
                text.Append(line.Indent);
                if (line.Numbered)
                    text.Append('[').Append(targets.IndexOf(line) + 1).Append("] ");
                text.Append(line.Text()).Append('\n');
            }
            return text.Append("=== fine\n").ToString();
        }

        public string Tap(int number) => Reach(number, line => line.Tap == null ? "target " + number + " cannot be tapped" : line.Tap());

        public string Type(int number, string text) => Reach(number, line =>
        {
            if (line.Type == null)
                return "target " + number + " is not an entry";
            line.Type(text);
            return null;
        });

        public string Enter(int number) => Reach(number, line =>
        {
            if (line.Enter == null)
                return "target " + number + " is not an entry";
            line.Enter();
            return null;
        });

        /// <summary>Android's back key: closes an open dialog, else goes to the shown activity.</summary>
        public string Back()
        {
            if (dismiss != null)
                dismiss();
            else
                ActivityThread.Back();
            return null;
        }

        string Reach(int number, Func<Line, string> action)
        {
            var line = targets[number - 1];
            return dialog && !line.Modal ? "a dialog is open: tap one of its buttons or go back" : action(line);
        }

        void Plain(string text, string indent = "") => lines.Add(new Line { Indent = indent, Text = () => text });

        Line Target(Func<string> text, Func<string> tap = null, string indent = "")
        {
            var line = new Line { Indent = indent, Text = text, Numbered = true, Tap = tap };
            lines.Add(line);
            targets.Add(line);
            return line;
        }

        Line Target(string text, Func<string> tap = null, string indent = "") => Target(() => text, tap, indent);

        static Func<string> Do(Action action) => () =>
        {
            action();
            return null;
        };

        void BuildActivity()
        {
            var pages = activity?.ShownPages;
            if (pages == null || pages.Count == 0)
            {
                Plain("home");
                return;
            }
            // The action bar belongs to the innermost navigation page: the title and the toolbar items of the pages below it.
            int bar = -1;
            for (int i = 0; i < pages.Count; i++)
                if (pages[i] is NavigationPage)
                    bar = i;
            bool actionBar = bar >= 0 && bar + 1 < pages.Count && NavigationPage.GetHasNavigationBar(pages[bar + 1]);
            if (actionBar)
                Plain("titolo " + Quote(pages[bar + 1].Title));
            foreach (var page in pages.OfType<TabbedPage>())
                foreach (var tab in page.Children)
                    Target("scheda " + Quote(tab.Title) + (tab == page.CurrentPage ? " (selezionata)" : ""), Do(() => page.CurrentPage = tab));
            if (actionBar)
            {
                foreach (var item in pages.Skip(bar + 1).SelectMany(p => p.ToolbarItems))
                {
                    var text = !string.IsNullOrEmpty(item.Text) ? Quote(item.Text) : "icona " + Quote((item.IconImageSource as FileImageSource)?.File);
                    Target("azione " + text + (item.Order == ToolbarItemOrder.Secondary ? " (menu)" : "") + (item.IsEnabled ? "" : " (disattivato)"),
                        () => item.IsEnabled ? Do(((IMenuItemController)item).Activate)() : "the action is disabled");
                }
            }
            if (pages[pages.Count - 1] is ContentPage content && content.Content != null)
                Walk(content.Content, "");
        }

        void Walk(Xamarin.Forms.View view, string indent)
        {
            if (!view.IsVisible)
                return;
            switch (view)
            {
                case Label label:
                    var renderer = Platform.GetRenderer(label, activity)?.View as TextView;
                    var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    Target(() => "etichetta " + (renderer != null ? Quote(renderer.Text) + Style(renderer, " (", ")") : Quote(label.Text ?? label.FormattedText?.ToString()))
                        + (tap != null ? " (toccabile)" : ""), tap == null ? null : Do(() => tap.SendTapped(label)), indent);
                    break;
                case Entry entry:
                    var line = Target(() => "campo " + Quote(entry.Placeholder) + " testo " + Quote(entry.IsPassword ? new string('•', entry.Text?.Length ?? 0) : entry.Text)
                        + (entry.IsPassword ? " (password)" : "") + (entry.IsEnabled ? "" : " (disattivato)"), null, indent);
                    // Replaces the whole text at once and does not check IsEnabled, whereas
                    // Android's keyboard can only edit a focused, enabled field one keystroke at a
                    // time.
                    line.Type = text => entry.Text = text;
                    line.Enter = ((IEntryController)entry).SendCompleted;
                    break;
                case Button button:
                    Target(() => "pulsante " + Quote(button.Text) + (button.IsEnabled ? "" : " (disattivato)"),
                        () => button.IsEnabled ? Do(((IButtonController)button).SendClicked)() : "the button is disabled", indent);
                    break;
                case Switch toggle:
                    Target(() => "interruttore " + (toggle.IsToggled ? "acceso" : "spento"), Do(() => toggle.IsToggled = !toggle.IsToggled), indent);
                    break;
                case Image image:
                    Target(() => "immagine " + Quote((image.Source as FileImageSource)?.File), null, indent);
                    break;
                case WebView web:
                    Target(() => "web " + Quote((web.Source as UrlWebViewSource)?.Url), null, indent);
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Target("indicatore attivo", null, indent);
                    break;
                case Xamarin.Forms.ListView list:
                    List(list, indent);
                    break;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title))
                            Plain("sezione " + Quote(section.Title), indent);
                        foreach (var cell in section)
                            Cell(cell, Do(() => ((ITableViewController)table).Model.RowSelected(cell)), indent);
                    }
                    break;
                default:
                    foreach (var child in ((IElementController)view).LogicalChildren.OfType<Xamarin.Forms.View>())
                        Walk(child, indent);
                    break;
            }
        }

        void List(Xamarin.Forms.ListView list, string indent)
        {
            if (list.HeaderElement is Xamarin.Forms.View header)
                Walk(header, indent);
            // A list with a registered renderer shows the rows of its native adapter; row 0 of the native list is the header.
            if (Platform.GetRenderer(list, activity)?.View is Android.Widget.ListView native && native.Adapter != null)
            {
                // Builds and lists every adapter row, including rows a real ListView would not
                // create until they were scrolled into view, since GetView is called for each
                // position without a recycled view.
                for (int i = 0; i < native.Adapter.Count; i++)
                {
                    var row = native.Adapter.GetView(i, null, native);
                    int position = i + 1;
                    Target(() => "riga " + Native(row), Do(() => native.PerformItemClick(position)), indent);
                }
            }
            else
            {
                var cells = list.TemplatedItems;
                for (int i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    int index = i;
                    Cell(cell, Do(() => list.NotifyRowTapped(index, cell)), indent);
                }
            }
            if (list.FooterElement is Xamarin.Forms.View footer)
                Walk(footer, indent);
        }

        void Cell(Cell cell, Func<string> tap, string indent)
        {
            var native = Platform.GetCellView(cell, activity);
            if (native != null)
                Target(() => "riga " + Native(native), tap, indent);
            else if (cell is TextCell text)
                Target(() => "cella " + Quote(text.Text) + (string.IsNullOrEmpty(text.Detail) ? "" : " " + Quote(text.Detail)), tap, indent);
            else
            {
                Target("cella", tap, indent);
                if (cell is ViewCell viewCell && viewCell.View != null)
                    Walk(viewCell.View, indent + "  ");
            }
        }

        /// <summary>A native row: its text and image views in layout order, as Id="text"(style).</summary>
        static string Native(NativeView view)
        {
            var parts = new List<string>();
            void Read(NativeView v)
            {
                if (v.Visibility != Android.Views.ViewStates.Visible)
                    return;
                if (v is TextView text)
                    parts.Add(IdName(v) + "=" + Quote(text.Text) + Style(text, "(", ")"));
                else if (v is ImageView image)
                    parts.Add(IdName(v) + "=" + Quote(image.ImageName));
                if (v is NativeViewGroup group)
                    foreach (var child in group.Children)
                        Read(child);
            }
            Read(view);
            return string.Join(" ", parts);
        }

        static string IdName(NativeView view)
        {
            try
            {
                return Android.App.Application.Context.Resources.GetResourceEntryName(view.Id);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return "#" + view.Id;
            }
        }

        static string Style(TextView text, string open, string close)
        {
            var style = new List<string>();
            if (text.TypefaceStyle == TypefaceStyle.Bold || text.TypefaceStyle == TypefaceStyle.BoldItalic)
                style.Add("grassetto");
            if (text.TypefaceStyle == TypefaceStyle.Italic || text.TypefaceStyle == TypefaceStyle.BoldItalic)
                style.Add("corsivo");
            if ((text.PaintFlags & PaintFlags.UnderlineText) != 0)
                style.Add("sottolineato");
            if (text.CurrentTextColor != new Android.Graphics.Color(0, 0, 0).ToArgb())
                style.Add("colore #" + (text.CurrentTextColor & 0xFFFFFF).ToString("X6"));
            return style.Count == 0 ? "" : open + string.Join(",", style) + close;
        }

        void BuildShade()
        {
            Plain("--- notifiche");
            foreach (var active in NotificationManager.Instance.Active)
            {
                var notification = active.Value;
                var id = active.Key;
                var line = Target("notifica " + Quote(notification.Title) + " " + Quote(notification.Text)
                    + (notification.IsGroupSummary ? " riepilogo " + Quote(notification.BigContentTitle) + " " + Quote(notification.SummaryText) : ""),
                    Do(() => NotificationManager.Instance.Tap(id)));
                line.Modal = true;
            }
        }

        void BuildDialog()
        {
            var alert = Platform.Alerts.LastOrDefault();
            var native = AlertDialog.Current;
            if (alert != null)
            {
                Dialog(alert.Title, alert.Message);
                void Answer(bool result)
                {
                    Platform.Alerts.Remove(alert);
                    alert.SetResult(result);
                }
                if (alert.Accept != null)
                    Target("pulsante " + Quote(alert.Accept), Do(() => Answer(true))).Modal = true;
                if (alert.Cancel != null)
                    Target("pulsante " + Quote(alert.Cancel), Do(() => Answer(false))).Modal = true;
                dismiss = () => Answer(false);
            }
            else if (native != null)
            {
                Dialog(native.Title, native.Message);
                if (native.PositiveText != null)
                    Target("pulsante " + Quote(native.PositiveText), Do(native.ClickPositive)).Modal = true;
                dismiss = native.Dismiss;
            }
        }

        void Dialog(string title, string message)
        {
            dialog = true;
            Plain("--- dialogo " + Quote(title));
            if (!string.IsNullOrEmpty(message))
                Plain("messaggio " + Quote(message));
        }

        static string Quote(string text) =>
            "\"" + (text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
    }
}
