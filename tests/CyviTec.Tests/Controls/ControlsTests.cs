/*
 * The rules the TalraNix.UI controls rest on, through the controls on a page of the platform
 * stand-in, used as a user does in the console renderer: a repeater follows its bound list, a picker
 * shows the list it is given and keeps its choice in step, a circular menu with one item opens and
 * closes, a toggle button gets its own background back, and a GenericPage goes back through its
 * content views before the page is left.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Classes;
using TalraNix.UI.CustomControls;
using Xamarin.Forms;
using XamarinFormsPlatform;
using Xunit;
using Platform = XamarinFormsPlatform.Platform;

namespace CyviTec.Tests.Controls
{
    public class ControlsTests
    {
        private readonly ConsoleRenderer _renderer = new ConsoleRenderer(TextReader.Null, TextWriter.Null);
        private readonly int _errors = Platform.Errors.Count;

        public ControlsTests()
        {
            // What the user cannot see is not printed (a closed CircularMenu's items are transparent).
            _renderer.Printers.Add(element => element is VisualElement { Opacity: 0 });
        }

        private void Show(View content) => Platform.Start(() => new Application { MainPage = new ContentPage { Title = "Controls", Content = content } });

        private string Screen => _renderer.Screen();

        /// <summary>
        /// The screen once it is ready: the circular menu shows and hides its items after delays.
        /// </summary>
        private string ScreenWhen(Func<string, bool> ready)
        {
            string screen = Screen;
            for (int tries = 0; !ready(screen) && tries < 50; tries++)
            {
                System.Threading.Thread.Sleep(100);
                screen = Screen;
            }
            return screen;
        }

        private void Tap(string text) => _renderer.Do("tap " + NumberOf(text));

        private int NumberOf(string text)
        {
            var match = Regex.Match(Screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text));
            Assert.True(match.Success, $"\"{text}\" is not on the screen:\n{Screen}");
            return int.Parse(match.Groups[1].Value);
        }

        private static Label Bound(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        [Fact]
        public void ItemsControlShowsTheItemsAddedToAndRemovedFromItsListAndTapsRunTheCommandWithTheItem()
        {
            var parkings = new ObservableCollection<string> { "Grand-Place", "Gare du Midi" };
            var clicked = new List<string>();
            var control = new ItemsControl
            {
                ItemTemplate = new DataTemplate(() => Bound(".")),
                Spacing = 10,
                ItemsSource = parkings,
                ItemClickCommand = new Command<string>(clicked.Add)
            };
            Show(control);
            Assert.Contains("tap Grand-Place", Screen);
            Assert.Equal(10, Platform.Invoke(() => ((StackLayout)control.Content).Spacing));

            Platform.Invoke(() =>
            {
                parkings.Add("Flagey");
                parkings.Remove("Grand-Place");
            });
            Assert.Contains("tap Flagey", Screen);
            Assert.DoesNotContain("Grand-Place", Screen);

            Tap("Flagey");
            Assert.Equal(new[] { "Flagey" }, clicked);
        }

        private class City
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        private class Capital : City
        {
        }

        private class Choice
        {
            public City City { get; set; }
        }

        [Fact]
        public void PickerExtendedShowsOnlyItsCurrentListAndKeepsTheBoundChoiceInStep()
        {
            var belgium = new ObservableCollection<City> { new City { Id = 1, Name = "Brussels" }, new City { Id = 2, Name = "Antwerp" } };
            var choice = new Choice();
            var commands = 0;
            var picker = new PickerExtended { DisplayMember = "Name", SelectedValuePath = "Id", Command = new Command(() => commands++), BindingContext = choice };
            picker.SetBinding(PickerExtended.SelectedItemProperty, "City");
            picker.ItemsSource = belgium;
            Show(picker);

            _renderer.Do($"pick {NumberOf("picker")} 1");
            Assert.Same(belgium[1], choice.City);
            Assert.Equal(1, commands);

            // A new list from the server: new objects, the chosen one found again by its Id.
            var refreshed = new ObservableCollection<City> { new City { Id = 3, Name = "Ghent" }, new City { Id = 2, Name = "Antwerp" }, new City { Id = 1, Name = "Brussels" } };
            Platform.Invoke(() => picker.ItemsSource = refreshed);
            Assert.Contains("picker : 0 Ghent | 1* Antwerp | 2 Brussels", Screen);
            Assert.Same(refreshed[1], choice.City);

            // The old list is no longer followed; the new one is.
            Platform.Invoke(() =>
            {
                belgium.Add(new City { Id = 4, Name = "Liège" });
                refreshed.Add(new City { Id = 5, Name = "Namur" });
            });
            Assert.Contains("picker : 0 Ghent | 1* Antwerp | 2 Brussels | 3 Namur", Screen);

            _renderer.Do($"pick {NumberOf("picker")} 3");
            Assert.Same(refreshed[3], choice.City);

            // A city of a derived type shows its inherited name, a city with no name an empty entry.
            Platform.Invoke(() => refreshed.Add(new Capital { Id = 6, Name = "Luxembourg" }));
            Assert.Contains("| 3* Namur | 4 Luxembourg", Screen);
            Platform.Invoke(() => picker.ItemsSource = new List<City> { new City { Id = 7 }, new City { Id = 8, Name = "Mons" } });
            Assert.Contains("picker : 0  | 1 Mons", Screen);
        }

        [Fact]
        public void CircularMenuWithOneItemOpensItToTheLeftAndClosesIt()
        {
            var chosen = new List<object>();
            var menu = new CircularMenu
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var button = new FeedbackButton { Content = Bound("."), Command = new Command<object>(chosen.Add) };
                    button.SetBinding(FeedbackButton.CommandParameterProperty, ".");
                    return button;
                }),
                MainButtonTemplate = new DataTemplate(() => new Label { Text = "Actions" }),
                ItemsSource = new List<string> { "Directions" }
            };
            Show(menu);
            Assert.DoesNotContain("Directions", Screen);

            Tap("Actions");
            Assert.Contains("tap Directions", ScreenWhen(screen => screen.Contains("Directions")));
            var item = Platform.Invoke(() => menu.Descendants().OfType<FeedbackButton>().First(button => button.BindingContext is string));
            Assert.Equal((-80.0, 0.0), (item.TranslationX, Math.Round(item.TranslationY, 6)));
            // A user goes on once the menu has come to rest: it counts itself open only a stagger after its items are out.
            var isOpened = typeof(CircularMenu).GetField("_isOpened", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ScreenWhen(screen => Platform.Invoke(() => (bool)isOpened.GetValue(menu)));

            Tap("Directions");
            Assert.Equal(new object[] { "Directions" }, chosen);

            Tap("Actions");
            Assert.DoesNotContain("Directions", ScreenWhen(screen => !screen.Contains("Directions")));
            Assert.True(Platform.Invoke(() => item.InputTransparent), "a closed item still takes touches");
            Assert.Equal(_errors, Platform.Errors.Count);

            // A binding that yields no list leaves the menu without items.
            Platform.Invoke(() => menu.ItemsSource = null);
            Assert.DoesNotContain("Directions", Screen);
        }

        [Fact]
        public void UncheckedToggleFeedbackButtonGetsItsOwnBackgroundBack()
        {
            // Set after the constructor, as XAML sets it.
            var button = new FeedbackButton { IsToggleButton = true, CheckedBackgroundColor = Color.Orange, BackgroundColor = Color.Navy, Content = new Label { Text = "Favourite" } };
            Show(button);

            Tap("Favourite");
            Assert.Equal((true, Color.Orange), Platform.Invoke(() => (button.IsChecked, button.BackgroundColor)));

            Tap("Favourite");
            Assert.Equal((false, Color.Navy), Platform.Invoke(() => (button.IsChecked, button.BackgroundColor)));
        }

        private static GenericPageContentView View(string title, View content) => new GenericPageContentView { Title = title, Content = content };

        [Fact]
        public void GenericPageGoesBackThroughItsContentViewsThenLeaves()
        {
            var pages = new PagesManager(new UnityContainer());
            Platform.Start(() => new Application());
            Platform.Invoke(() => pages.SetRootPage(new NavigationPage(new ContentPage { Title = "Car parks" }), false));
            var offUiThread = new List<string>();
            Platform.Invoke(() =>
            {
                var page = new GenericPage(View("Details", new Label { Text = "Rue de France 2" }));
                page.PropertyChanged += (sender, e) => { if (System.Threading.Thread.CurrentThread != Platform.UiThread) offUiThread.Add(e.PropertyName); };
                pages.NavigateToPage(page, false, null, false);
            });
            Assert.Contains("=== Details (GenericPage) ===\nRue de France 2", Screen);

            Platform.Invoke(() => pages.NavigateToContent(View("Opening hours", new Label { Text = "07:00-22:00" })));
            Assert.Contains("=== Opening hours (GenericPage) ===\n07:00-22:00", Screen);
            Assert.Empty(offUiThread);

            Platform.Invoke(() => pages.NavigateToPrevious(false, null, false));
            Assert.Contains("=== Details (GenericPage) ===\nRue de France 2", Screen);

            // Going back from the first view leaves the page.
            Platform.Invoke(() => pages.NavigateToPrevious(false, null, false));
            Assert.StartsWith("=== Car parks (ContentPage) ===", Screen);
        }
    }
}
