/*
 * Builds the account module on top of AppModule by passing the Unity container to the base and
 * setting a title, an icon file and one settings entry.
 */
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using CyviTec.Account.ViewModels;
using CyviTec.Account.Views;

namespace CyviTec.Account
{
    public class Module : AppModule
    {
        public Module(IUnityContainer container) : base(container)
        {
            this.Title = "MyModule";
            this.IconSource = "modules_icon.png";
            this.Settings.Add("SettingsKey", "SettingsKeyValue");
        }
    }
}
