/*
 * Example of the TalraNix.UI controls that the app does not use, as a caller's user meets them
 * in the console renderer of the platform stand-in. The main page is a MasterDetailPageExtended: its
 * menu (a ContentPageExtended) lists WpMenuItems in a ListViewExtended, its detail is a GenericPage
 * in a NavigationPageExtended, and a PagesManager pushes and pops the GenericPage's content views.
 * The "Car parks" view (in a NoScrollView) holds a PickerExtended of cities, an ItemsControl of car
 * parks with buttons that add and remove one, and a CircularMenu of actions; the "Opening hours"
 * view is a ParallaxScrollView whose header moves up as it scrolls. The first line tells what the
 * user chose.
 * Usage: dotnet run --project examples/ControlsExample
 * For instance: tap "Actions" (the menu opens), tap an action, tap "Actions" (it closes); tap a car
 * park, add one, remove one; pick a city, show another country's cities and pick again; tap
 * "Opening hours", scroll 100, tap "Back" (or type back); menu, tap an entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Classes;
using TalraNix.UI.Classes;
using TalraNix.UI.CustomControls;
using Xamarin.Forms;
using XamarinFormsPlatform;

namespace ControlsExample
{
    public class City
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class CarPark
    {
        public string Name { get; set; }
    }

    public class MenuEntry : WpMenuItem
    {
        public string Title { get; set; }
        public Func<GenericPageContentView> View { get; set; }
    }

    /// <summary>
    /// What the views show and what the user chose.
    /// </summary>
    public class Model : INotifyPropertyChanged
    {
        private static readonly Dictionary<string, string[]> CitiesOf = new Dictionary<string, string[]>
        {
            ["Belgium"] = new[] { "1 Brussels", "2 Antwerp", "3 Ghent" },
            ["the Netherlands"] = new[] { "4 Amsterdam", "5 Utrecht" },
        };
        private string _status = "Nothing chosen yet", _country = "Belgium";
        private City _city;
        private int _added;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Status { get => _status; set => Set(ref _status, value); }

        /// <summary>
        /// The cities of the country, as new objects each time (as a server gives them); the picker finds the chosen one by Id.
        /// </summary>
        public List<City> Cities => CitiesOf[_country].Select(city => new City { Id = int.Parse(city.Substring(0, 1)), Name = city.Substring(2) }).ToList();

        public City City { get => _city; set => Set(ref _city, value); }

        public ObservableCollection<CarPark> CarParks { get; } = new ObservableCollection<CarPark>
        {
            new CarPark { Name = "Grand-Place" }, new CarPark { Name = "Gare du Midi" }
        };

        public List<string> Actions { get; } = new List<string> { "Directions", "Favourite", "Share" };

        public void OtherCountry()
        {
            _country = CitiesOf.Keys.First(country => country != _country);
            Status = "Cities of " + _country;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Cities)));
        }

        public void AddCarPark() => CarParks.Add(new CarPark { Name = "New car park " + ++_added });

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// The first content view: the picker, the car parks and the circular menu.
    /// </summary>
    public class CarParksView : GenericPageContentView
    {
        public CarParksView(Model model, Shell shell, PagesManager pages)
        {
            Title = "Car parks";
            BindingContext = model;
            var picker = new PickerExtended
            {
                Title = "City",
                DisplayMember = nameof(City.Name),
                SelectedValuePath = nameof(City.Id),
                Command = new Command(() => model.Status = "City: " + model.City.Name)
            };
            picker.SetBinding(PickerExtended.ItemsSourceProperty, nameof(Model.Cities));
            picker.SetBinding(PickerExtended.SelectedItemProperty, nameof(Model.City));
            var carParks = new ItemsControl
            {
                ItemTemplate = new DataTemplate(() => Program.Bound(new Label(), Label.TextProperty, nameof(CarPark.Name))),
                ItemsSource = model.CarParks,
                ItemClickCommand = new Command<CarPark>(carPark => model.Status = "Car park: " + carPark.Name)
            };
            var action = new Command<string>(name => model.Status = "Action: " + name);
            var actions = new CircularMenu
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var button = new FeedbackButton { Content = Program.Bound(new Label(), Label.TextProperty, "."), Command = action };
                    return Program.Bound(button, FeedbackButton.CommandParameterProperty, ".");
                }),
                MainButtonTemplate = new DataTemplate(() => new Label { Text = "Actions" }),
                ItemsSource = model.Actions
            };
            Content = new NoScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        Program.Bound(new Label(), Label.TextProperty, nameof(Model.Status)),
                        new Button { Text = "Menu", Command = new Command(() => shell.OpenCloseDrawer(true)) },
                        picker,
                        new Button { Text = "Cities of another country", Command = new Command(model.OtherCountry) },
                        carParks,
                        new Button { Text = "Add a car park", Command = new Command(model.AddCarPark) },
                        new Button { Text = "Remove the first car park", Command = new Command(() => model.CarParks.Remove(model.CarParks.FirstOrDefault())) },
                        new Button { Text = "Opening hours", Command = new Command(() => pages.NavigateToContent(new HoursView(pages))) },
                        actions
                    }
                }
            };
        }
    }

    /// <summary>
    /// The second content view: a header that moves as the days scroll.
    /// </summary>
    public class HoursView : GenericPageContentView
    {
        public HoursView(PagesManager pages)
        {
            Title = "Opening hours";
            var header = new Label { Text = "Photo of the car park", HeightRequest = 200 };
            var days = new StackLayout { Children = { header } };
            foreach (var day in new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" })
                days.Children.Add(new Label { Text = day + " 07:00-22:00", HeightRequest = 100 });
            days.Children.Add(new Button { Text = "Back", Command = new Command(() => pages.NavigateToPrevious(false, null, false)) });
            Content = new ParallaxScrollView { ParallaxView = header, Content = days };
        }
    }

    /// <summary>
    /// The main page: the menu beside the GenericPage.
    /// </summary>
    public class Shell : MasterDetailPageExtended
    {
        public Shell(Model model, PagesManager pages)
        {
            WpMenuItems = new List<WpMenuItem>
            {
                new MenuEntry { Title = "Car parks", View = () => new CarParksView(model, this, pages) },
                new MenuEntry { Title = "Opening hours", View = () => new HoursView(pages) }
            };
            var list = new ListViewExtended
            {
                ItemTemplate = new DataTemplate(() => Program.Bound(new TextCell(), TextCell.TextProperty, nameof(MenuEntry.Title))),
                ItemsSource = WpMenuItems
            };
            list.Command = new Command(() =>
            {
                if (!(list.SelectedItem is MenuEntry entry))
                    return;
                list.SelectedItem = null;
                OpenCloseDrawer(false);
                pages.NavigateToContent(entry.View());
            });
            Master = new ContentPageExtended { Title = "Menu", Content = list };
            Detail = new NavigationPageExtended(new GenericPage(new CarParksView(model, this, pages)));
            OpenCloseDrawerRequested += (sender, e) => model.Status = IsPresented ? "Menu opened" : "Menu closed";
        }
    }

    public class ExampleApp : Application
    {
        public ExampleApp()
        {
            var pages = new PagesManager(new UnityContainer());
            pages.SetRootPage(new Shell(new Model(), pages), false);
        }
    }

    public static class Program
    {
        public static T Bound<T>(T target, BindableProperty property, string path) where T : BindableObject
        {
            target.SetBinding(property, path);
            return target;
        }

        public static void Main()
        {
            Platform.Start(() => new ExampleApp());
            var renderer = new ConsoleRenderer(Console.In, Console.Out);
            // What the user cannot see is not printed: a closed CircularMenu's items are transparent.
            renderer.Printers.Add(element => element is VisualElement { Opacity: 0 });
            renderer.Printers.Add(element =>
            {
                if (!(element is ParallaxScrollView scroll))
                    return false;
                renderer.Line($"(scrolled down {scroll.ScrollY}; the header moved by {scroll.ParallaxView.TranslationY})");
                foreach (var child in scroll.LogicalChildren)
                    renderer.Walk(child);
                return true;
            });
            // The user's finger on the page's ParallaxScrollView: it scrolls to Y.
            renderer.Commands["scroll"] = y =>
            {
                var scroll = Platform.CurrentPage.Descendants().OfType<ParallaxScrollView>().FirstOrDefault()
                    ?? throw new InvalidOperationException("Nothing scrolls on this page.");
                ((IScrollViewController)scroll).SetScrolledPosition(0, double.Parse(y, CultureInfo.InvariantCulture));
            };
            Console.WriteLine("Commands: tap N, pick N index, scroll Y, menu, back, quit.");
            renderer.Run();
        }
    }
}
