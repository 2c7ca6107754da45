/*
 * Sets up the news module for the app shell: the Unity container goes to the base class, then the
 * title, start page, icon and one settings entry are filled in.
 */
using CyviTec.News.Views;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using Xamarin.Forms;

namespace CyviTec.News
{
    public class Module : AppModule
    {
        public Module(IUnityContainer container) : base(container)
        {
            this.Title = "MyModule";
            // The start page is stored as a type, not as a page instance.
            this.StartPage = typeof(MainPage);

            this.IconSource = "modules_icon.png";

            this.Settings.Add("SettingsKey", "SettingsKeyValue");
        }
    }
}
