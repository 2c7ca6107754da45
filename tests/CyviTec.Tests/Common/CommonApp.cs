/*
 * The framework test application as the app is for the shared libraries: it serves the server's
 * interface texts through its TranslationDataManager (Service, a fixed list unless a test replaces
 * it), sets the framework translator, and its shell records the module pages asked for.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyviTec.Common.Interfaces;
using CyviTec.Common.XForms.Classes;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Tests.Framework;
using Microsoft.Practices.Unity;
using TalraNix.Core.Classes;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Services;
using Xamarin.Forms;

namespace CyviTec.Tests.Common
{
    /// <summary>
    /// Serves as the framework application for the tests and as the translation data manager, which
    /// the shared libraries use to fetch the interface texts.
    /// </summary>
    public class CommonApp : FrameworkApp, ITranslationDataManager
    {
        /// <summary>
        /// Tests may replace this delegate to make the load fail or return other texts. Only the
        /// Warning entry has a French text, and the two P-card entries have only English ones.
        /// </summary>
        public Func<Task<IList<TranslationNonContent>>> Service = () => Task.FromResult<IList<TranslationNonContent>>(new List<TranslationNonContent>
        {
            new TranslationNonContent { Key = "Warning", Value = new Translation { TextEN = "Warning", TextFR = "Attention" } },
            new TranslationNonContent { Key = "PopupFilterPcardTitle", Value = new Translation { TextEN = "P-card car parks" } },
            new TranslationNonContent { Key = "PopupFilterPcardContent", Value = new Translation { TextEN = "Only car parks that take the P-card" } }
        });

        /// <summary>
        /// Stays null until the first get of TranslationDataManager, or until a test sets it.
        /// </summary>
        private DataManager<IList<TranslationNonContent>> _translations;

        public CommonApp()
        {
            DependencyService.Register<IScreenSizeService, Screen>();
        }

        public DataManager<IList<TranslationNonContent>> TranslationDataManager
        {
            // The loader is wrapped as () => Service() so the Service field is read on every load.
            // A test that replaces Service after this manager exists still changes what the next
            // load returns. A shell that does not implement IPersistentDataManager makes this cast
            // throw InvalidCastException.
            get => _translations ??= new DataManager<IList<TranslationNonContent>>(() => Service(), (IPersistentDataManager)ShellViewModel, Guid.NewGuid().ToString());
            // Setting null makes the next get build a new manager with a new Guid key.
            set => _translations = value;
        }

        /// <summary>
        /// ContainerControlledLifetimeManager keeps one shell for each container. Every resolve and
        /// every cast of TalraNixApplication.ShellViewModel to CommonShell therefore sees the same
        /// ModulePages list.
        /// </summary>
        public override void RegisterShellViewModel() =>
            Container.RegisterType<IShellViewModel, CommonShell>(new ContainerControlledLifetimeManager());

        public override void SetTranslatorManager() => TranslatorManager = new AppTranslatorManager();
    }

    public class CommonShell : TestShell
    {
        public List<(string Page, NavigationParameters Parameters)> ModulePages = new List<(string, NavigationParameters)>();

        public CommonShell(IUnityContainer container, ModulesManager modulesManager, PagesManager pagesManager, ThemesManager themesManager)
            : base(container, modulesManager, pagesManager, themesManager) { }

        /// <summary>
        /// Nothing is navigated here. Each call appends its page and parameters in call order, and
        /// isModal and animated are dropped.
        /// </summary>
        public override void NavigateToModulePage(string page, bool isModal = false, NavigationParameters parameters = null, bool animated = true) =>
            ModulePages.Add((page, parameters));
    }

    public class Screen : IScreenSizeService
    {
        /// <summary>
        /// A fixed size keeps layout that depends on the screen the same on every run.
        /// </summary>
        public Size GetScreenSize() => new Size(411, 823);
    }
}
