namespace CyviTec.Feedback
{
    using CyviTec.Feedback.Views;
    using Microsoft.Practices.Unity;
    using TalraNix.Infrastructure.Classes;

    /// <summary>
    /// Represent a my module.
    /// </summary>
    /// <seealso cref="TalraNix.Infrastructure.Classes.AppModule" />
    public class Module : AppModule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Module"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public Module(IUnityContainer container)
            : base(container)
        {
            this.Title = "MyModule";
            this.StartPage = typeof(MainPage);
            this.IconSource = "modules_icon.png";

            this.Settings.Add("SettingsKey", "SettingsKeyValue");
        }        
    }
}
