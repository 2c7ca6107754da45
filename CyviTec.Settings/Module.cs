/*
 * Sets up the module's title, its start page MainPage, its icon file and one named setting, and
 * hands the container to AppModule.
 */
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Classes;

namespace CyviTec.Settings
{
    public class Module : AppModule
    {
        public Module(IUnityContainer container) 
            : base(container)
        {
            Title = "MyModule";
            StartPage = typeof(Views.MainPage);

            IconSource = "modules_icon.png";

            Settings.Add("SettingsKey", "SettingsKeyValue");
        }
    }
}
