/*
 * Registers the What's new module with the application: its title, its icon, MainPage as its start
 * page, and one key-value entry in its Settings.
 */
using CyviTec.WhatsNew.Views;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;

namespace CyviTec.WhatsNew
{
    public class Module : AppModule
    {
        #region [Constructor]

        public Module(IUnityContainer container)
                : base(container)
        {
            Title = "MyModule";
            StartPage = typeof(MainPage);
            IconSource = "modules_icon.png";

            Settings.Add("SettingsKey", "SettingsKeyValue");
        }

        #endregion
    }
}
