/*
 * Registers the price simulator as an app module through the Unity container, with its title,
 * icon, MainPage as start page and one settings entry.
 */
using CyviTec.PriceSimulator.Views;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;

namespace CyviTec.PriceSimulator
{    
    public class Module : AppModule
    {
        public Module(IUnityContainer container) : base(container)
        {
            Title = "MyModule";
            StartPage = typeof(MainPage);
            IconSource = "modules_icon.png";

            Settings.Add("SettingsKey", "SettingsKeyValue");
        }
    }
}
