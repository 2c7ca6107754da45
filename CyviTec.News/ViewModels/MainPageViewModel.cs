/*
 * Loads a list of news items, sizes each item's image to the screen width, and exposes the list,
 * an empty-state flag and commands for going back and opening an item's link. The constructor
 * reads the screen width once from the platform screen-size service. LoadData then resolves the
 * news DataManager from the IoC container and starts LoadNews, which does nothing until that
 * manager is set. The navigation hooks and the exception handlers are empty, so errors are not
 * shown to the user by this class.
 */
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;


namespace CyviTec.News.ViewModels
{
    public class MainPageViewModel : BaseViewModel, INavigated
    {
        private DataManager<IList<DataTransferObjects.DTO.News>> _newsManager;
        private ObservableCollection<DataTransferObjects.DTO.News> _newsList;
        /// <summary>
        /// Screen width taken in the constructor; it is the base for every news image height
        /// computed in LoadNews.
        /// </summary>
        private double _widthScreen;
        /// <summary>
        /// True after a fetch that returned null or no items. It is not touched when no fetch has
        /// run.
        /// </summary>
        private bool _hasNoNews;
        private string _ixrevoNews;

        public ObservableCollection<DataTransferObjects.DTO.News> NewsList
        {
            get { return _newsList; }
            set { SetField(ref _newsList, value); }
        }

        public double WidthScreen
        {
            get { return _widthScreen; }
            set { SetField(ref _widthScreen, value); }
        }

        public bool HasNoNews
        {
            get { return _hasNoNews; }
            set { SetField(ref _hasNoNews, value); }
        }

        public string ixrevoNews
        {
            get { return _ixrevoNews; }
            set { SetField(ref _ixrevoNews, value); }
        }

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand BackCommand { get { return new Command(BackCommandExecute); } }
		public ICommand OpenNewsUrl { get { return new Command<string>(OpenNewsUrlExecute); } }
		
        #endregion
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="container">The IoC container.</param>
        /// <param name="shellViewModel">The Shell viewmodel.</param>
        public MainPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
            // Change the title of the ViewModel
            this.Title = "MyModule Main Page";
            ixrevoNews = "ixrevoNews";

            WidthScreen = DependencyService.Get<IScreenSizeService>().GetScreenSize().Width;
        }


        public void NavigatedFrom()
        {

        }


        public void NavigatedTo(NavigationParameters navigationParameters)
        {

        }

        /// <summary>
        /// Runs as async void from LoadData, so LoadData returns before the fetch finishes and does
        /// not receive its exceptions.
        /// </summary>
        async void LoadNews()
        {


            if (_newsManager != null)
            {
                // The error callback ignores its argument, so an error reported through it leaves
                // NewsList and HasNoNews as they were.
                var result = await _newsManager.GetData(true, false, (e) =>
                {
                    return;
                }, true);

                if (result != null && result.Count>0)
                {
                    HasNoNews = false;


                    //Пересчитываем высоту картинки для листа новостей
                    foreach (var item in result)
                    {
                        // A Ratio of 0 is treated as 1 to avoid dividing by zero. Example: width
                        // 360 and Ratio 1.5 give (360 - 20) / 1.5 ≈ 226.7; Ratio 0 gives 340.
                        item.Height = (WidthScreen - 20) / (item.Ratio == 0 ? 1 : item.Ratio);
                    }

                    // A new collection replaces the old one, so bindings get a single property
                    // change instead of per-item updates.
                    NewsList = new ObservableCollection<DataTransferObjects.DTO.News>(result);
                    
                }
                else
                {
                    HasNoNews = true;
                }
            }
        }



        private void BackCommandExecute()
        {
            this.ShellViewModel.NavigateToPrevious(false);
        }

		private void OpenNewsUrlExecute(string url)
		{
			// A null url does nothing. A non-null string that is not a valid absolute URI makes
			// the Uri constructor throw.
			if (url != null)
			{
                Device.OpenUri(new Uri(url));
			}
		}

		#region Overrides of BaseViewModel
        
        /// <summary>
        /// Allows to load the data that can not be done in the ctor of the ViewModel.
        /// When overriden, call the base method
        /// </summary>
        /// <param name="navigationParameters">Navigation parameters</param>
        /// <seealso cref="BaseViewModel.LoadData"/>
        public override void LoadData(NavigationParameters navigationParameters)
        {
            // Resolving the manager here, before LoadNews runs, is what lets LoadNews pass its
            // null check.
            _newsManager = Container.Resolve<DataManager<IList<DataTransferObjects.DTO.News>>>();
            LoadNews();
        }

        /// <summary>
        /// Handling of the no connexion internet exception
        /// </summary>
        public override void ActionNoConnexionException()
        {
        }

        /// <summary>
        /// Handling of the service exception
        /// </summary>
        /// <param name="ex">Service exception</param>
        public override void ActionServiceException(ServiceException ex)
        {
        }

        /// <summary>
        /// Handling of the un handled exception
        /// </summary>
        /// <param name="ex">Exception</param>
        public override void ActionUnHandledException(Exception ex)
        {
        }
        #endregion
    }
}
