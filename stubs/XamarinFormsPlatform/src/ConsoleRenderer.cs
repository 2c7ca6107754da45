/*
 * Stand-in for the phone's renderers: a plain console renderer. After each command, page change,
 * alert or burst of background work it prints the page the user sees (Platform.CurrentPage) in tree
 * order, with a number for each element the user can act on, then reads commands line by line:
 *   tap N | type N text | pick N index (then the platform message "Ok_Clicked") | toggle N
 *   date N yyyy-mm-dd | time N hh:mm
 *   back | menu | answer ok|cancel|<button> | quit
 * End of input quits once the app is idle. Printers and Commands let a host add what other
 * controls show and do (e.g. a map's pins).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamarinFormsPlatform
{
    public class ConsoleRenderer
    {
        private readonly TextReader _input;
        private readonly TextWriter _output;
        private readonly StringBuilder _screen = new StringBuilder();
        private readonly HashSet<Element> _described = new HashSet<Element>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private List<object> _targets = new List<object>(), _shownTargets = new List<object>();
        private string _indent = "", _lastScreen;

        public ConsoleRenderer(TextReader input, TextWriter output)
        {
            _input = input;
            _output = output;
        }

        /// <summary>
        /// Asked first for each visible element; one that returns true has printed the element (with
        /// Line and Number) and its children.
        /// </summary>
        public List<Func<Element, bool>> Printers { get; } = new List<Func<Element, bool>>();

        /// <summary>
        /// More commands by first word; each gets the rest of the line and runs on the UI thread.
        /// </summary>
        public Dictionary<string, Action<string>> Commands { get; } = new Dictionary<string, Action<string>>();

        /// <summary>
        /// Prints and reads commands until "quit" or the end of the input.
        /// </summary>
        public void Run()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string read; (read = _input.ReadLine()) != null;)
                    lines.Add(read);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (true)
            {
                Show(false);
                if (!lines.TryTake(out string line, 200))
                {
                    if (lines.IsCompleted)
                        return;
                    continue;
                }
                line = line.Trim();
                if (line == "quit")
                    return;
                _output.WriteLine("> " + line);
                try
                {
                    Perform(line);
                }
                catch (Exception e)
                {
                    _output.WriteLine("! " + e.Message);
                }
                Show(true);
            }
        }

        /// <summary>
        /// The shown page as it would be printed once the app is idle; its numbers are the ones that
        /// Do takes. Lets a program (a script, a test) use the app as a user does.
        /// </summary>
        public string Screen()
        {
            Platform.WaitIdle(150, 5000);
            string screen = Platform.Invoke(Render);
            _shownTargets = _targets;
            return screen;
        }

        /// <summary>
        /// Runs one command as the user types it; an error is thrown.
        /// </summary>
        public void Do(string line) => Perform(line.Trim());

        /// <summary>
        /// A user who types or picks into a field touches it first and goes on a moment later, once
        /// the page has reacted to the focus.
        /// </summary>
        private void Perform(string line)
        {
            string[] words = line.Split(' ');
            if (words.Length > 1 && (words[0] == "type" || words[0] == "pick" || words[0] == "date" || words[0] == "time")
                && int.TryParse(words[1], out int number) && number >= 1 && number <= _shownTargets.Count
                && _shownTargets[number - 1] is VisualElement field)
            {
                Platform.Invoke(() => Platform.SetFocus(field, true));
                Thread.Sleep(300);
                Platform.WaitIdle(150, 5000);
            }
            Platform.Invoke(() => Execute(line));
        }

        /// <summary>
        /// Writes a line of the screen being printed.
        /// </summary>
        public void Line(string text) => _screen.Append(_indent).AppendLine(text);

        /// <summary>
        /// Gives the target (an element, or an Action run by "tap") the next number of the screen being printed.
        /// </summary>
        public int Number(object target)
        {
            _targets.Add(target);
            return _targets.Count;
        }

        private void Show(bool always)
        {
            Platform.WaitIdle(150, 5000);
            string screen;
            try
            {
                screen = Platform.Invoke(Render);
            }
            catch (Exception e)
            {
                screen = "! The page cannot be printed: " + e;
            }
            if (!always && screen == _lastScreen)
                return;
            _lastScreen = screen;
            _shownTargets = _targets;
            _output.WriteLine(screen);
            _output.Flush();
        }

        private string Render()
        {
            _screen.Clear();
            _indent = "";
            _described.Clear();
            _targets = new List<object>();
            var page = Platform.CurrentPage;
            Line($"=== {page?.Title} ({page?.GetType().Name}) ===");
            if (page?.IsBusy == true)
                Line("(busy)");
            if (page != null)
                Walk(page);
            var alert = Platform.OpenAlert;
            if (alert != null)
            {
                Line($"--- {(alert.IsActionSheet ? "action sheet" : "alert")}: {alert.Title}");
                if (!string.IsNullOrEmpty(alert.Message))
                    Line(alert.Message);
                Line("buttons: " + string.Join(" | ", alert.Buttons) + " (answer ok|cancel|<button>)");
            }
            return _screen.ToString();
        }

        #region Elements

        /// <summary>
        /// Prints the visible element and its children.
        /// </summary>
        public void Walk(Element element)
        {
            if (element is VisualElement visualElement && (!visualElement.IsVisible || OffScreen(visualElement)) || _described.Contains(element))
                return;
            if (Printers.Any(printer => printer(element)))
                return;
            string disabled = element is VisualElement { IsEnabled: false } ? " (disabled)" : "";
            switch (element)
            {
                case Button button:
                    Line($"[{Number(button)}] button {button.Text}{disabled}");
                    return;
                case ImageButton imageButton:
                    Line($"[{Number(imageButton)}] image button {Source(imageButton.Source)}{disabled}");
                    return;
                case InputView input:
                    string kind = input is SearchBar ? "search" : input is Editor ? "editor" : "entry";
                    Line($"[{Number(input)}] {kind} \"{input.Text}\" ({input.Placeholder}){disabled}");
                    return;
                case Switch toggle:
                    Line($"[{Number(toggle)}] switch {(toggle.IsToggled ? "on" : "off")}{disabled}");
                    return;
                case Picker picker:
                    var items = picker.Items.Select((item, i) => $"{i}{(i == picker.SelectedIndex ? "*" : "")} {item}");
                    Line($"[{Number(picker)}] picker {picker.Title}: {string.Join(" | ", items)}{disabled}");
                    return;
                case DatePicker date:
                    Line($"[{Number(date)}] date {date.Date:yyyy-MM-dd}{disabled}");
                    return;
                case TimePicker time:
                    Line($"[{Number(time)}] time {time.Time:hh\\:mm}{disabled}");
                    return;
                case WebView web:
                    Line("web " + ((web.Source as UrlWebViewSource)?.Url ?? "(page)"));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Line("(busy)");
                    return;
                case ListView list:
                    var cells = list.TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        int index = i;
                        Cell cell = cells[i];
                        Item(cell is ViewCell viewCell ? viewCell.View : cell, () => list.NotifyRowTapped(index, cell), Equals(list.SelectedItem, cell.BindingContext));
                    }
                    return;
                case ItemsView itemsView:
                    PrintItems(itemsView);
                    return;
                case Image image when !IsTappable(image):
                    if (image.Source != null)
                        Line(Source(image.Source));
                    return;
                case Label label when !IsTappable(label):
                    if (!string.IsNullOrEmpty(Text(label)))
                        Line(Text(label));
                    return;
            }
            if (element is View view && IsTappable(view))
                Line($"[{Number(view)}] tap {Describe(view)}{disabled}");
            foreach (var child in element.LogicalChildren)
                Walk(child);
        }

        /// <summary>
        /// Each item is built from the template (once, with the item as BindingContext); a tap selects it.
        /// </summary>
        private void PrintItems(ItemsView itemsView)
        {
            var views = _itemViews.GetOrCreateValue(itemsView);
            int position = 0;
            foreach (object item in itemsView.ItemsSource ?? new object[0])
            {
                if (!views.TryGetValue(item, out var view))
                {
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    view.Parent = itemsView;
                    views[item] = view;
                }
                int index = position++;
                if (itemsView is CarouselView carousel)
                    Item(view, () => carousel.Position = index, carousel.Position == index);
                else if (itemsView is SelectableItemsView selectable)
                    Item(view, () => { if (selectable.SelectionMode != SelectionMode.None) selectable.SelectedItem = item; }, Equals(selectable.SelectedItem, item));
                else
                    Item(view, () => { }, false);
            }
        }

        private void Item(Element content, Action tap, bool selected)
        {
            // An item whose view takes taps itself gets them too.
            if (content is View view && IsTappable(view))
                tap += () => Tap(view);
            Line($"[{Number(tap)}] item{(selected ? "*" : "")} {Describe(content)}");
            _indent += "    ";
            Walk(content);
            _indent = _indent.Substring(4);
        }

        /// <summary>
        /// The texts and images inside the element, down to the next control; they are not printed again.
        /// </summary>
        private string Describe(Element root)
        {
            var texts = new List<string>();
            void Collect(Element element)
            {
                if (element is VisualElement visualElement && !visualElement.IsVisible || element != root && IsControl(element))
                    return;
                string text = element is Label label ? Text(label)
                    : element is Image image ? Source(image.Source)
                    : element is TextCell cell ? string.Join(" | ", new[] { cell.Text, cell.Detail }.Where(t => !string.IsNullOrEmpty(t)))
                    : null;
                if (!string.IsNullOrEmpty(text))
                {
                    texts.Add(text);
                    _described.Add(element);
                }
                foreach (var child in element.LogicalChildren)
                    Collect(child);
            }
            Collect(root);
            return texts.Count > 0 ? string.Join(" | ", texts) : root.GetType().Name;
        }

        /// <summary>
        /// Slid out of view, as the app hides its panels: moved down by the screen's height or by its own.
        /// </summary>
        private static bool OffScreen(VisualElement element)
        {
            double height = Math.Max(element.HeightRequest, element.Height);
            return element.TranslationY > 0 && (element.TranslationY >= Device.Info.ScaledScreenSize.Height || height > 0 && element.TranslationY >= height);
        }

        private static bool IsControl(Element element) => element is Button || element is ImageButton || element is InputView
            || element is Switch || element is Picker || element is DatePicker || element is TimePicker || element is ListView
            || element is ItemsView || element is View view && IsTappable(view);

        /// <summary>
        /// A view with a tap recognizer, or with a Command when nothing inside it takes the taps.
        /// </summary>
        private static bool IsTappable(View view) => HasTap(view)
            || CommandOf(view) != null && !view.Descendants().OfType<View>().Any(HasTap);

        private static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static ICommand CommandOf(View view) => PlatformServices.Property(view, "Command") as ICommand;

        private static string Text(Label label) => label.FormattedText?.ToString() ?? label.Text;

        private static string Source(ImageSource source) => source is FileImageSource file ? "image " + file.File
            : source is UriImageSource uri ? "image " + uri.Uri : source == null ? null : "image";

        #endregion

        #region Commands

        private void Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "back":
                    if (!Platform.SendBackButtonPressed())
                        _output.WriteLine("(back not handled: the app would close)");
                    return;
                case "menu":
                    var flyout = Platform.ShownPages.OfType<FlyoutPage>().LastOrDefault() ?? throw new InvalidOperationException("This page has no menu.");
                    flyout.IsPresented = !flyout.IsPresented;
                    return;
                case "answer":
                    (Platform.OpenAlert ?? throw new InvalidOperationException("No alert is open.")).Answer(rest);
                    return;
            }
            if (Commands.TryGetValue(words[0], out var command))
            {
                command(rest);
                return;
            }
            if (words.Length < 2 || !int.TryParse(words[1], out int number) || number < 1 || number > _shownTargets.Count)
                throw new ArgumentException("Commands: tap N, type N text, pick N index, toggle N, date N yyyy-mm-dd, time N hh:mm, back, menu, answer ok|cancel, quit"
                    + (Commands.Count > 0 ? ", " + string.Join(", ", Commands.Keys) : "") + ".");
            object target = _shownTargets[number - 1];
            string value = words.Length > 2 ? words[2] : "";
            if (target is VisualElement { IsEnabled: false })
                throw new InvalidOperationException($"{number} is disabled.");
            switch (words[0])
            {
                case "tap":
                    Tap(target);
                    break;
                case "toggle":
                    As<Switch>(target, number).IsToggled ^= true;
                    break;
                case "type":
                    Edit<InputView>(target, number, input =>
                    {
                        input.Text = value;
                        (input as Entry)?.SendCompleted();
                        (input as Editor)?.SendCompleted();
                        (input as SearchBar)?.OnSearchButtonPressed();
                    });
                    break;
                case "pick":
                    Edit<Picker>(target, number, picker =>
                    {
                        picker.SelectedIndex = int.Parse(value);
                        MessagingCenter.Send<object>(picker, "Ok_Clicked");
                    });
                    break;
                case "date":
                    Edit<DatePicker>(target, number, date => date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case "time":
                    Edit<TimePicker>(target, number, time => time.Time = TimeSpan.ParseExact(value, "h\\:mm", CultureInfo.InvariantCulture));
                    break;
                default:
                    throw new ArgumentException($"Unknown command \"{words[0]}\".");
            }
        }

        /// <summary>
        /// Uses the control as its keyboard or dialog does: it takes the focus, gets the value, leaves the focus.
        /// </summary>
        private static void Edit<T>(object target, int number, Action<T> edit) where T : VisualElement
        {
            var control = As<T>(target, number);
            Platform.SetFocus(control, true);
            edit(control);
            Platform.SetFocus(control, false);
        }

        private static void Tap(object target)
        {
            switch (target)
            {
                case Action action:
                    action();
                    break;
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    break;
                case InputView input:
                    Platform.SetFocus(input, true);
                    break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        recognizer.SendTapped(view);
                    break;
                case View view when CommandOf(view) != null:
                    object parameter = PlatformServices.Property(view, "CommandParameter");
                    if (CommandOf(view).CanExecute(parameter))
                        CommandOf(view).Execute(parameter);
                    break;
                default:
                    throw new ArgumentException("This element is not tapped: use type, pick, toggle, date or time.");
            }
        }

        private static T As<T>(object target, int number) where T : class =>
            target as T ?? throw new ArgumentException($"{number} is not a {typeof(T).Name}.");

        #endregion
    }
}
