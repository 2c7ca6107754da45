/*
 * Base for the app object. Run builds a Unity container, registers the required managers as
 * singletons, lets the subclass register its shell, resolves that shell into the static
 * ShellViewModel, and then calls the subclass hooks for extra types, modules, translation and the
 * starting screen. Static properties hold the container and shared services so other code can
 * reach them without injection. Xamarin.Forms lifecycle callbacks are re-raised as the Resumed and
 * Suspended events.
 */
using TalraNix.UI.Classes;
using TalraNix.UI.Services;
using Xamarin.Forms;
using Microsoft.Practices.Unity;
using System;
using TalraNix.Infrastructure.Interfaces;

namespace TalraNix.Infrastructure.Classes
{
    public abstract class TalraNixApplication : Application
    {
        public static IUnityContainer Container { get; set; }

        /// <summary>
        /// Get ShellViewModel
        /// </summary>
        public static IShellViewModel ShellViewModel { get; set; }

        public static TranslatorManager TranslatorManager { get; set; }

        public static IScreenSizeService ScreenSizeService { get; set; }

        #region Method called when the application is in the background or when the user switches back to it
        // Handle when your app resumes
        public event EventHandler Resumed;
        /// <summary>
        /// Raised with null event args. The null check skips raising when nobody has subscribed.
        /// </summary>
        protected override void OnResume()
        {
            if (Resumed != null)
                Resumed(this, null);
        }
        // Handle when your app sleeps
        public event EventHandler Suspended;
        protected override void OnSleep()
        {
            if (Suspended != null)
                Suspended(this, null);
        }
        #endregion

        /// <summary>
        /// ScreenSizeService is looked up here, before Run, through Xamarin's DependencyService
        /// instead of the Unity container. It is null when no platform implementation is
        /// registered.
        /// </summary>
        public TalraNixApplication(int applicationIdentifier, string applicationIdentifierString)
        {
            ApplicationIdentifier = applicationIdentifier;
            ApplicationIdentifierString = applicationIdentifierString;
            ScreenSizeService = DependencyService.Get<IScreenSizeService>();
        }

        #region Launch application
        /// <summary>
        /// Permits to launch the application
        /// </summary>
        public void Run()
        {
            Container = new UnityContainer();

            // Order matters. The mandatory managers must exist before the shell is resolved, and
            // RegisterShellViewModel must register IShellViewModel before the Resolve below, or
            // that Resolve fails. Types added by RegisterTypes are not available while the shell
            // itself is being constructed.
            RegisterMandatoryTypes();

            RegisterShellViewModel();

            ShellViewModel = Container.Resolve<IShellViewModel>();

            RegisterTypes();

            // ModulesManager resolves to the singleton registered in RegisterMandatoryTypes, so
            // modules added here stay on the instance that other code resolves later.
            RegisterModules(Container.Resolve<ModulesManager>());

            SetTranslatorManager();

            // Called last, so the starting screen can rely on every registration, module and
            // translator set up above.
            InitializeShell();
        }
        #endregion

        #region Methods to register services that implement the ServiceInterface interface

        /// <summary>
        /// This function specifies the mandatory managers/services of the application
        /// </summary>
        private void RegisterMandatoryTypes()
        {
            // ContainerControlledLifetimeManager keeps one instance per container. Every Resolve
            // of these types, including the NavigationParameters each BaseViewModel constructor
            // loads from, returns the same object.
            Container.RegisterType<ModulesManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<PagesManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<ThemesManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<NavigationParameters>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// This function specifies the mandatory shell viewmodel of the application to be implemented in all projects
        /// </summary>
        public abstract void RegisterShellViewModel();

        /// <summary>
        /// This function specifies the application specific managers/services of the to be implemented in all projects
        /// </summary>
        public virtual void RegisterTypes() { }

        /// <summary>
        /// This function specifies the modules of the application.
        /// </summary>
        /// <param name="ModulesManager"></param>
        public abstract void RegisterModules(ModulesManager ModulesManager);

        /// <summary>
        /// This function specifies the TranslateService implementation of the application.
        /// </summary>
        public virtual void SetTranslatorManager()
        {
        }
        #endregion

        #region Choose Which Shell to Load

        /// <summary>
        /// Set in the constructor before Run, so they are available to every hook that Run calls.
        /// </summary>
        public int ApplicationIdentifier;
        public string ApplicationIdentifierString;

        /// <summary>
        /// This method initializes the Shell used to start the application
        /// to be implemented in all projects
        /// </summary>
        public abstract void InitializeShell();

        #endregion
    }
}
