/*
 * A minimal application on the TalraNix framework, as an app built on it would be: a shell that
 * records what reaches its handlers, a view model, two pages and a module.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using TalraNix.Communication.Classes;
using TalraNix.Communication.Models;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Services;
using Xamarin.Forms;

namespace CyviTec.Tests.Framework
{
    /// <summary>
    /// Connected is static, so it is shared by every instance the DependencyService creates, and a
    /// test can cut the connection without holding a reference to the service.
    /// </summary>
    public class Connectivity : IConnectivityService
    {
        public static bool Connected = true;
        public bool IsConnected() => Connected;
    }

    public class FrameworkApp : TalraNixApplication
    {
        /// <summary>
        /// Registers the connectivity service before Run so the framework finds it while starting
        /// up. Connected is reset to true because an earlier test may have left it false.
        /// </summary>
        public FrameworkApp() : base(0, "0")
        {
            DependencyService.Register<IConnectivityService, Connectivity>();
            Connectivity.Connected = true;
            Run();
        }

        /// <summary>
        /// A single TestShell per container, so the shell that the tests cast from
        /// TalraNixApplication.ShellViewModel is the same object that receives the handler calls.
        /// </summary>
        public override void RegisterShellViewModel() =>
            Container.RegisterType<IShellViewModel, TestShell>(new ContainerControlledLifetimeManager());

        public override void RegisterModules(ModulesManager modulesManager) { }

        /// <summary>
        /// HomePage becomes the first page the app shows, and it is the page the tests read their
        /// view model from.
        /// </summary>
        public override void InitializeShell() => ShellViewModel.SetRootPage(typeof(HomePage));
    }

    public class TestShell : ShellViewModel
    {
        /// <summary>
        /// Each handler appends one entry here, so tests can assert both which errors arrived and
        /// in what order.
        /// </summary>
        public List<string> Handled = new List<string>();
        /// <summary>
        /// By default the refresh returns null, meaning no new tokens; tests replace it to make a
        /// refresh succeed.
        /// </summary>
        public Func<Task<LoginIdentityServiceResult>> Refresh = () => Task.FromResult<LoginIdentityServiceResult>(null);

        public TestShell(IUnityContainer container, ModulesManager modulesManager, PagesManager pagesManager, ThemesManager themesManager)
            : base(container, modulesManager, pagesManager, themesManager) { }

        public override void NavigateToHome() { }
        public override void NavigateToLogin() => Handled.Add("login");
        public override bool IsLoggedIn() => false;
        public override T GetUser<T>() => default;
        public override void SetUser<T>(T user) { }
        public override void ActionNoConnexionException() => Handled.Add("no connection");
        public override void ActionServiceException(ServiceException ex) => Handled.Add("service: " + ex.Message);
        public override void ActionUnHandledException(Exception ex) => Handled.Add("unhandled: " + ex.Message);
        public override Task<LoginIdentityServiceResult> RefreshTokenAsync() => Refresh();

        // A storage that answers later, as a file does.
        public override async Task<T> LoadPersistentPropertyAsync<T>(string key, T defaultValue = default, bool mustDecrypt = false)
        {
            // Task.Yield makes every load finish asynchronously, so callers that await it really
            // do continue later instead of completing synchronously.
            await Task.Yield();
            return await base.LoadPersistentPropertyAsync(key, defaultValue, mustDecrypt);
        }
    }

    public class TestViewModel : BaseViewModel
    {
        public List<string> Navigations = new List<string>();
        public bool NavigatedOffUiThread;

        public TestViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel) { }

        public override void LoadData(NavigationParameters navigationParameters) { }

        public override void NavigatedTo(NavigationParameters navigationParameters)
        {
            // The |= keeps the flag true once any navigation has arrived away from the UI thread,
            // even if later ones arrive on it.
            NavigatedOffUiThread |= System.Threading.Thread.CurrentThread != XamarinFormsPlatform.Platform.UiThread;
            // Records the parameter keys received, so tests can tell which navigation delivered
            // which parameters.
            Navigations.Add("to " + string.Join(",", navigationParameters.Parameters.Keys));
        }

        public override void NavigatedFrom() => Navigations.Add("from");
    }

    public class HomePage : ContentPage
    {
        /// <summary>
        /// Both pages get their view model from the container through the constructor; tests reach
        /// it again through BindingContext.
        /// </summary>
        public HomePage(TestViewModel viewModel) => BindingContext = viewModel;
    }

    public class DetailPage : ContentPage
    {
        public DetailPage(TestViewModel viewModel) => BindingContext = viewModel;
    }
}
