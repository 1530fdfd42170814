// Stand-in for a Xamarin.Forms platform: prints the current screen as numbered text lines and plays typed commands (taps, typing, back key…).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xamarin.Forms.Platform.Text
{
    public sealed class TextPlatform : IDisposable
    {
        const string Help = "commands: type N [text] | enter N | tap N | item N K | pick N K | toggle N | refresh | more N | back | answer TEXT | show | quit";

        readonly TextWriter _output;
        readonly Dictionary<string, Action<string>> _commands = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase);
        readonly List<string> _errors = new List<string>();
        List<object> _targets = new List<object>();   // what the numbers of the last screen stand for
        int _layerStart = 1;                          // numbers below belong to layers under the top one

        public TextPlatform(TextWriter output)
        {
            _output = output;
            Dispatcher = new Dispatcher();
            // An exception that escapes UI work is listed above the next screen and the app keeps
            // running, whereas on a device an unhandled exception on the UI thread ends the app.
            Dispatcher.UnhandledException += ex => { lock (_errors) _errors.Add($"! {ex.GetType().Name}: {ex.Message}"); };
            AlertRequest.Reset();
            VisualElement.FocusedElement = null;
        }

        public Dispatcher Dispatcher { get; }
        public Application Application { get; private set; }
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);
        // Run prints each command before its result (for transcripts of piped input)
        public bool EchoCommands { get; set; }

        // the app is created and started on the UI thread; returns the first screen (its numbers are those commands use)
        public string Start(Func<Application> createApp)
        {
            Dispatcher.Invoke(() =>
            {
                Application = createApp();
                Application.SendStart();
            });
            return Compose(null, WaitIdle());
        }

        public bool WaitIdle() => Dispatcher.WaitIdle(IdleTimeout);

        // a host command, e.g. "scan CODE"; the handler runs on the UI thread with the rest of the line
        public void AddCommand(string verb, Action<string> handler) => _commands[verb] = handler;

        public string Screen() => Compose(null, true);

        public string Execute(string commandLine)
        {
            var (verb, args) = Split(commandLine.Trim());
            string message = null;
            try
            {
                Dispatcher.Invoke(() => message = Run(verb.ToLowerInvariant(), args));
            }
            catch (CommandError ex) { message = "? " + ex.Message; }
            catch (Exception ex) { message = $"! {ex.GetType().Name}: {ex.Message}"; }
            return Compose(message, WaitIdle());
        }

        // prints the screen, then plays one command a line until "quit" or the end of the input
        public void Run(TextReader input)
        {
            _output.Write(Screen());
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line.Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
                if (EchoCommands) _output.WriteLine("> " + line);
                _output.Write(Execute(line));
                _output.Flush();
            }
        }

        public void Dispose() => Dispatcher.Stop();

        string Compose(string message, bool idle)
        {
            string screen = null;
            Dispatcher.Invoke(() => screen = Render());
            var sb = new StringBuilder();
            lock (_errors)
            {
                foreach (var error in _errors) sb.AppendLine(error);
                _errors.Clear();
            }
            if (message != null) sb.AppendLine(message);
            if (!idle) sb.AppendLine($"(still busy after {IdleTimeout.TotalSeconds:0} s)");
            return sb.Append(screen).ToString();
        }

        sealed class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }

        // ---- commands (on the UI thread) ----

        string Run(string verb, string args)
        {
            var (n, rest) = Split(args);
            switch (verb)
            {
                case "show": case "quit": case "": return null;
                case "help": return Help + (_commands.Count > 0 ? " | " + string.Join(" | ", _commands.Keys) : "");
                case "type":
                    var entry = Target<Entry>(n, "an entry");
                    if (!entry.IsEnabled) throw new CommandError($"{n} is disabled");
                    entry.Focus();
                    // The whole text is set in one assignment, so it changes once, where typing on
                    // a device changes it once per keystroke.
                    entry.Text = rest;
                    return null;
                case "enter":
                    var completed = Target<Entry>(n, "an entry");
                    completed.Focus();
                    completed.SendCompleted();
                    return null;
                case "tap": Tap(n, Target<object>(n, "")); return null;
                case "item":
                    var list = Target<ItemsView>(n, "a list");
                    Item(list, Index(rest, list.Realize().Count));
                    return null;
                case "pick":
                    var picker = Target<Picker>(n, "a picker");
                    if (!picker.IsEnabled) throw new CommandError($"{n} is disabled");
                    picker.SelectedIndex = Index(rest, picker.AllItems.Count);
                    return null;
                case "toggle":
                    var toggle = Target<Switch>(n, "a switch");
                    if (!toggle.IsEnabled) throw new CommandError($"{n} is disabled");
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case "refresh": Refresh(); return null;
                case "more": More(n, Target<ItemsView>(n, "a list")); return null;
                case "back": Back(); return null;
                case "answer": Answer(args.Trim()); return null;
            }
            if (!_commands.TryGetValue(verb, out var handler)) throw new CommandError($"unknown command '{verb}' (help lists them)");
            handler(args);
            return null;
        }

        static (string Number, string Text) Split(string args)
        {
            var space = args.IndexOf(' ');
            return space < 0 ? (args.Trim(), "") : (args.Substring(0, space), args.Substring(space + 1));
        }

        T Target<T>(string arg, string what) where T : class
        {
            if (!int.TryParse(arg, out var n) || n < 1 || n > _targets.Count) throw new CommandError($"no element {arg}");
            if (n < _layerStart) throw new CommandError("blocked by the dialog");
            return _targets[n - 1] as T ?? throw new CommandError($"{n} is not {what}");
        }

        static int Index(string arg, int count)
        {
            if (!int.TryParse(arg.Trim(), out var k) || k < 1 || k > count) throw new CommandError($"no item {arg.Trim()} (1 to {count})");
            return k - 1;
        }

        void Tap(string n, object target)
        {
            switch (target)
            {
                case Button button:
                    if (!button.IsEnabled) throw new CommandError($"{n} is disabled");
                    button.SendClicked();
                    return;
                case ToolbarItem item:
                    if (!item.IsEnabled) throw new CommandError($"{n} is disabled");
                    item.Activate();
                    return;
                case Entry entry:
                    entry.Focus();
                    return;
                case View view when Taps(view).Any():
                    // Every tap recognizer of the view fires, whatever its NumberOfTapsRequired,
                    // while a single tap in Xamarin.Forms fires only the recognizers that need one
                    // tap.
                    foreach (var tap in Taps(view)) tap.SendTapped(view);
                    return;
            }
            throw new CommandError($"{n} cannot be tapped");
        }

        static List<TapGestureRecognizer> Taps(View view) => view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();

        // ListView: selection + ItemTapped; CollectionView: the item's tap gesture, else selection
        static void Item(ItemsView list, int index)
        {
            if (list is ListView listView)
            {
                listView.NotifyRowTapped(index);
                return;
            }
            var (item, _, view) = list.Realize()[index];
            var taps = Taps(view);
            if (taps.Count > 0) foreach (var tap in taps) tap.SendTapped(view);
            else if (list is CollectionView collection && collection.SelectionMode != SelectionMode.None) collection.SelectedItem = item;
            else throw new CommandError("this list does not take taps");
        }

        void More(string n, ItemsView list)
        {
            var count = list.Realize().Count;
            // The event is raised on request, whatever has been shown, whereas Xamarin.Forms
            // raises RemainingItemsThresholdReached and ItemAppearing only as scrolling brings
            // items near the end into view.
            if (list is CollectionView && list.RemainingItemsThreshold >= 0) list.SendRemainingItemsThresholdReached();
            else if (list is ListView listView && count > 0) listView.SendItemAppearing(count - 1);
            else throw new CommandError($"list {n} has nothing more to load");
        }

        void Refresh()
        {
            var refresh = Descendants(TopPage()).OfType<RefreshView>().FirstOrDefault(r => r.IsVisible && r.IsEnabled)
                ?? throw new CommandError("nothing to refresh on this page");
            refresh.IsRefreshing = true;
        }

        // an open alert → dismissed without an answer, as the phone's back key does; else the top modal page, else the main page
        void Back()
        {
            var alert = AlertRequest.Top;
            if (alert != null)
            {
                alert.Answer(null);
                return;
            }
            var app = Application.Current ?? throw new CommandError("no application");
            var modal = app.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) app.PopModal(true);
                return;
            }
            // A back key that the main page leaves unhandled is reported as an error here, while
            // on Android it goes on to the default back action, which leaves the app's activity.
            if (app.MainPage?.SendBackButtonPressed() != true) throw new CommandError("nothing to go back to");
        }

        static void Answer(string text)
        {
            var alert = AlertRequest.Top ?? throw new CommandError("no alert to answer");
            var button = alert.Buttons.FirstOrDefault(b => b == text)
                ?? alert.Buttons.FirstOrDefault(b => string.Equals(b.Trim(), text, StringComparison.OrdinalIgnoreCase))
                ?? throw new CommandError($"no answer '{text}': {string.Join(" ", alert.Buttons.Select(b => "[" + b + "]"))}");
            alert.Answer(button);
        }

        static Page Leaf(Page page)
        {
            while (page is NavigationPage navigation && navigation.CurrentPage != null) page = navigation.CurrentPage;
            return page;
        }

        static Page TopPage()
        {
            var app = Application.Current;
            return Leaf(app?.ModalStack.LastOrDefault() ?? app?.MainPage);
        }

        static IEnumerable<Element> Descendants(Element e)
            => e == null ? Enumerable.Empty<Element>() : e.ChildElements().SelectMany(c => Descendants(c).Prepend(c));

        // ---- screen (on the UI thread) ----

        string Render()
        {
            var sb = new StringBuilder();
            _targets = new List<object>();
            _layerStart = 1;
            var app = Application.Current;
            if (app?.MainPage == null) return "(no page)" + Environment.NewLine;
            RenderPage(sb, app.MainPage);
            var modal = app.ModalStack.LastOrDefault();
            if (modal != null)
            {
                _layerStart = _targets.Count + 1;
                sb.AppendLine("--- modal ---");
                RenderPage(sb, modal);
            }
            var alert = AlertRequest.Top;
            if (alert != null)
            {
                _layerStart = int.MaxValue;
                sb.AppendLine("--- alert ---");
                if (!string.IsNullOrEmpty(alert.Title)) sb.AppendLine(alert.Title);
                if (!string.IsNullOrEmpty(alert.Message)) sb.AppendLine(alert.Message);
                sb.AppendLine("answers: " + string.Join(" ", alert.Buttons.Select(b => "[" + b + "]")));
            }
            return sb.ToString();
        }

        void RenderPage(StringBuilder sb, Page page)
        {
            page = Leaf(page);
            sb.AppendLine(string.IsNullOrWhiteSpace(page.Title) ? "===" : $"=== {OneLine(page.Title)} ===");
            foreach (var item in page.ToolbarItems) Line(sb, item, "menu " + item.Text + Disabled(item.IsEnabled));
            foreach (var child in page.ChildElements()) RenderElement(sb, child);
        }

        void RenderElement(StringBuilder sb, Element e)
        {
            if (!(e is VisualElement visual) || !visual.IsVisible) return;
            switch (e)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text)) Line(sb, label, OneLine(label.Text) + (Taps(label).Any() ? " (tap)" : ""));
                    return;
                case Entry entry:
                    var text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Line(sb, entry, $"entry \"{text}\"" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : $" ({entry.Placeholder})")
                        + (entry.IsFocused ? " (focused)" : "") + Disabled(entry.IsEnabled));
                    return;
                case Button button:
                    Line(sb, button, "button " + ButtonText(button) + Disabled(button.IsEnabled));
                    return;
                case Image image:
                    if (image.Source != null && !image.Source.IsEmpty) Line(sb, image, "image " + image.Source + (Taps(image).Any() ? " (tap)" : ""));
                    return;
                case Switch toggle:
                    Line(sb, toggle, "switch " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle.IsEnabled));
                    return;
                case Picker picker:
                    RenderPicker(sb, picker);
                    return;
                case ItemsView list:
                    RenderList(sb, list);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) Line(sb, indicator, "busy...");
                    return;
                case View view when Taps(view).Any():
                    Line(sb, view, "tap " + Texts(view));
                    return;
            }
            foreach (var child in e.ChildElements()) RenderElement(sb, child);
        }

        void RenderPicker(StringBuilder sb, Picker picker)
        {
            var items = picker.AllItems;
            var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? ": " + picker.ItemText(items[picker.SelectedIndex]) : "";
            Line(sb, picker, ("picker " + picker.Title).TrimEnd() + selected + Disabled(picker.IsEnabled));
            for (var i = 0; i < items.Count; i++)
                sb.AppendLine($"    {(i == picker.SelectedIndex ? ">" : " ")} {i + 1}. {OneLine(picker.ItemText(items[i]))}");
        }

        void RenderList(StringBuilder sb, ItemsView list)
        {
            var items = list.Realize();
            Line(sb, list, items.Count == 0 ? "list (empty)" : "list");
            var selected = (list as CollectionView)?.SelectedItem ?? (list as ListView)?.SelectedItem;
            for (var i = 0; i < items.Count; i++)
                sb.AppendLine($"    {(selected != null && Equals(items[i].Item, selected) ? ">" : " ")} {i + 1}. {Texts(items[i].View)}");
        }

        // the visible texts of a subtree, on one line
        static string Texts(Element e)
        {
            var parts = new List<string>();
            void Walk(Element x)
            {
                if (!(x is VisualElement v) || !v.IsVisible) return;
                if (x is Label l && !string.IsNullOrEmpty(l.Text)) parts.Add(OneLine(l.Text));
                else if (x is Button b) parts.Add(ButtonText(b));
                else if (x is Entry en) parts.Add($"\"{en.Text}\"");
                else if (x is Image i && i.Source != null && !i.Source.IsEmpty) parts.Add(i.Source.ToString());
                foreach (var c in x.ChildElements()) Walk(c);
            }
            Walk(e);
            return string.Join(" | ", parts);
        }

        static string ButtonText(Button b) => !string.IsNullOrEmpty(b.Text) ? OneLine(b.Text) : b.Image?.ToString() ?? "";

        static string Disabled(bool enabled) => enabled ? "" : " (disabled)";

        static string OneLine(string text) => (text ?? "").Trim().Replace("\r\n", "\n").Replace("\n", " / ");

        void Line(StringBuilder sb, object target, string text)
        {
            _targets.Add(target);
            sb.AppendLine($"[{_targets.Count}] {text}");
        }
    }
}
