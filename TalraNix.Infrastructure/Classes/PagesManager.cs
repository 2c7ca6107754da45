using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using TalraNix.Infrastructure.Enums;
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.CustomControls;
using System.Reflection;

namespace TalraNix.Infrastructure.Classes
{
	///	<summary>
	///	The PagesManager helps you to easily handle your navigation, whatever the context.
	///	</summary>
	public class PagesManager
	{
		///	<summary>
		///	The different navigation mode possible
		///	</summary>
		internal NavigationMode NavigationMode;

		///	<summary>
		///	The stack management
		///	</summary>
		public List<Page> Pages { get; set; }

		///	<summary>
		///	The reference to the MasterDetailPage, if any
		///	</summary>
		public MasterDetailPage MasterDetailPage { get; set; }

		///	<summary>
		///	The reference to the TabbedPage, if any
		///	</summary>
		public TabbedPage TabbedPage { get; set; }

		///	<summary>
		///	The reference to the CarouselPage, if any
		///	</summary>
		public CarouselPage CarouselPage { get; set; }

		///	<summary>
		///	The reference to the NavigationPage, if any
		///	</summary>
		public NavigationPage NavigationPage { get; set; }

		internal event EventHandler CurrentPageChanged;

		public Xamarin.Forms.Page _currentPage;

		///	<summary>
		///	The current page will be set in this variable, based on the base page set in your application
		///	</summary>
		public Page CurrentPage
		{
			get => _currentPage;
			set
			{
				var lastPage = _currentPage;
				_currentPage = value;
				if (lastPage != _currentPage && CurrentPageChanged != null)
					CurrentPageChanged(_currentPage, null);
			}
		}

		private bool _isPageChanging;

		#region Constructor

		///	<summary>
		///	Creates the PagesManager with the container used to resolve pages
		///	</summary>
		public PagesManager(IUnityContainer container)
		{
			_container = container;
			Pages = new List<Page>();
		}

		private IUnityContainer _container;

		#endregion

		#region To Handle Navigation with MasterDetailPage, TabbedPage or CarouselPage

		///	<summary>
		///	Init the navigation based on the page received, can be a NavigationPage, MasterDetailPage, TabbedPage or CarouselPage
		///	</summary>
		public void InitNavigation(Page page)
		{
			if (page is MasterDetailPage)
				InitNavigation(page as MasterDetailPage);
			else if (page is TabbedPage)
				InitNavigation(page as TabbedPage);
			else if (page is CarouselPage)
				InitNavigation(page as CarouselPage);
			else if (page is NavigationPage)
				InitNavigation(page as NavigationPage);
			else
			{
				Pages.Clear();

				RaiseNavigatedFrom(CurrentPage);
				CurrentPage = page;

				if (CurrentPage != null)
				{
					Pages.Add(CurrentPage);
				}
				RaiseNavigatedTo(CurrentPage);
			}
		}


		///	<summary>
		///	Init the navigation with the received MasterDetailPage
		///	</summary>
		private void InitNavigation(MasterDetailPage masterDetailPage)
		{
			MasterDetailPage = masterDetailPage;
			if (MasterDetailPage.Detail is NavigationPage)
				InitNavigation(MasterDetailPage.Detail as NavigationPage);
			else
				InitNavigation(MasterDetailPage.Detail);
		}

		///	<summary>
		///	Init the navigation with the received CarouselPage
		///	</summary>
		private void InitNavigation(CarouselPage carouselPage)
		{
			CarouselPage = carouselPage;
			CarouselPage.CurrentPageChanged -= carouselPage_CurrentPageChanged;
			CarouselPage.CurrentPageChanged += carouselPage_CurrentPageChanged;
			InitNavigation(CarouselPage.CurrentPage);
		}

		///	<summary>
		///	When current page is changed (via user slide) update the current page in the PagesManager
		///	</summary>
		private void carouselPage_CurrentPageChanged(object sender, EventArgs e)
		{
			CurrentPage = CarouselPage.CurrentPage;
		}



		///	<summary>
		///	Init the navigation with the received TabbedPage
		///	</summary>
		private void InitNavigation(TabbedPage tabbedPage)
		{
			TabbedPage = tabbedPage;
			TabbedPage.CurrentPageChanged -= TabbedPage_CurrentPageChanged;
			TabbedPage.CurrentPageChanged += TabbedPage_CurrentPageChanged;
			if (TabbedPage.CurrentPage is NavigationPage)
				InitNavigation(TabbedPage.CurrentPage as NavigationPage);
			else
				InitNavigation(TabbedPage.CurrentPage);
		}

		///	<summary>
		///	When current page is changed (via user tab selection) update the current page in the PagesManager
		///	</summary>
		private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
		{
			CurrentPage = TabbedPage.CurrentPage;
		}



		///	<summary>
		///	Init the navigation with the NavigationPage
		///	</summary>
		private void InitNavigation(NavigationPage navigationPage)
		{
			if (NavigationPage != null)
			{
				NavigationPage.Pushed -= navigationPage_Pushed;
				NavigationPage.Popped -= navigationPage_Popped;
				NavigationPage.PoppedToRoot -= navigationPage_PoppedToRoot;
			}
			NavigationPage = navigationPage;

			UnsubscribeNavigationEvents();

			NavigationPage.Popped += navigationPage_Popped;
			NavigationPage.Pushed += navigationPage_Pushed;
			NavigationPage.PoppedToRoot += navigationPage_PoppedToRoot;

			InitNavigation(navigationPage.CurrentPage);
		}

		#endregion

		#region To Handle Navigation with Master Page

		///	<summary>
		///	Navigate to a specified page, in this case a detail page of a master detail page
		///	</summary>
		public void NavigateToDetailPage(Type page, NavigationParameters parameters)
		{
			if (MasterDetailPage != null)
			{
				if (parameters != null)
					_container.RegisterInstance(parameters);

				if (NavigationPage != null && NavigationPage.CurrentPage != null && NavigationPage.CurrentPage.GetType() == page)
				{
					RaiseNavigatedFrom(NavigationPage.CurrentPage);
					RaiseNavigatedTo(NavigationPage.CurrentPage);
				}
				else
				{

					var currentPage = _container.Resolve(page) as Page;
					if (typeof(TabbedPage).GetTypeInfo().IsAssignableFrom(page.GetTypeInfo()) || typeof(CarouselPage).GetTypeInfo().IsAssignableFrom(page.GetTypeInfo()))
					{
						if (currentPage.BindingContext is INavigated)
						{
							RaiseNavigatedFrom(currentPage);
							RaiseNavigatedTo(currentPage);
						}
					}
					MasterDetailPage.Detail = currentPage;
					InitNavigation(currentPage);
				}
				var menuPage = MasterDetailPage as MasterDetailPageExtended;
				if (menuPage != null)
					menuPage.OpenCloseDrawer(false);
				else
					MasterDetailPage.IsPresented = false;
			}
			else
			{
				throw new Exception("No MasterDetailPage detected, be sure to call SetRootPage before navigating");
			}
		}

		#endregion

		#region To Handle Navigation with NavigationPage

		///	<summary>
		///	Navigate to a specified page type
		///	</summary>
		public async void NavigateToPage(Type page, bool isModal, NavigationParameters parameters, bool animated)
		{
			if (!_isPageChanging)
			{

				if (parameters != null)
					_container.RegisterInstance(parameters);

				if (NavigationPage != null)
				{
					var nextPage = _container.Resolve(page) as Page;
					_isPageChanging = true;

					if (!isModal)
					{
						await NavigationPage.Navigation.PushAsync(nextPage, animated);

					}
					else
					{
						Application.Current.ModalPushed += Current_ModalPushed;
						Application.Current.ModalPopped += Current_ModalPopped;
						await NavigationPage.Navigation.PushModalAsync(nextPage, animated);
					}

				}
				else
				{
					SetRootPage(page, false);
				}
			}
		}

		///	<summary>
		///	Navigate to a specified page instance
		///	</summary>
		public async void NavigateToPage(Page page, bool isModal, NavigationParameters parameters, bool animated)
		{
			if (!_isPageChanging)
			{

				if (parameters != null)
					_container.RegisterInstance(parameters);

				if (NavigationPage != null)
				{
					_isPageChanging = true;

					if (!isModal)
					{
						await NavigationPage.Navigation.PushAsync(page, animated);

					}
					else
					{
						Application.Current.ModalPushed += Current_ModalPushed;
						Application.Current.ModalPopped += Current_ModalPopped;
						await NavigationPage.Navigation.PushModalAsync(page, animated);
					}
				}
				else
				{
					SetRootPage(page, false);
				}
			}
		}

		///	<summary>
		///	Navigate to the content
		///	</summary>
		public async void NavigateToContent(Type content, NavigationParameters parameters = null, bool animated = true)
		{
			if (!_isPageChanging)
			{
				if (parameters != null)
					_container.RegisterInstance(parameters);

				GenericPage genericPage = CurrentPage as GenericPage;
				var nextView = _container.Resolve(content) as GenericPageContentView;

				if (nextView != null)
				{
					try
					{
						_isPageChanging = true;
						if (genericPage != null)
						{
							if (genericPage.Content is GenericPageContentView genericPageContentView)
							{
								if (genericPageContentView.BindingContext is INavigated viewModel)
									viewModel.NavigatedFrom();
							}
							await genericPage.Navigate(nextView);

							if (nextView.BindingContext is INavigated model)
								model.NavigatedTo(parameters);
						}
						else
							throw new Exception("You must use GenericPage for navigating to content");
					}
					catch
					{
						throw;
					}
					finally
					{
						_isPageChanging = false;
					}
				}
				else
					throw new Exception("Impossible to instanciate GenericPageContentView");
			}
		}

		///	<summary>
		///	Navigate to the given content instance
		///	</summary>
		public async void NavigateToContent(GenericPageContentView content, NavigationParameters parameters = null, bool animated = true)
		{
			if (!_isPageChanging)
			{
				if (parameters != null)
					_container.RegisterInstance(parameters);

				GenericPage genericPage = CurrentPage as GenericPage;

				if (content != null)
				{
					try
					{
						_isPageChanging = true;
						if (genericPage != null)
						{
							if (genericPage.Content is GenericPageContentView genericPageContentView)
							{
								if (genericPageContentView.BindingContext is INavigated viewModel)
									viewModel.NavigatedFrom();
							}
							await genericPage.Navigate(content);

							if (content.BindingContext is INavigated model)
								model.NavigatedTo(parameters);
						}
						else
							throw new Exception("You must use GenericPage for navigating to content");
					}
					catch
					{
						throw;
					}
					finally
					{
						_isPageChanging = false;
					}
				}
				else
					throw new Exception("Impossible to instanciate GenericPageContentView");
			}
		}

		///	<summary>
		///	Navigate page based on string name received.
		///	</summary>
		public void NavigateToModulePage(string page, bool isModal, NavigationParameters parameters, bool animated)
		{
			var pageType = Type.GetType(page);
			if (pageType != null)
				NavigateToPage(pageType, isModal, parameters, animated);
			else
				throw new Exception("TalraNix: page string type unknown!");
		}

		///	<summary>
		///	Navigate to detail page based on string name received.
		///	</summary>
		public void NavigateToModuleDetailPage(string page, NavigationParameters parameters)
		{
			var pageType = Type.GetType(page);
			if (pageType != null)
				NavigateToDetailPage(pageType, parameters);
			else
				throw new Exception("TalraNix: page string type unknown!");
		}

		///	<summary>
		///	Trigger when a Modal has been poped
		///	</summary>
		private void Current_ModalPopped(object sender, ModalPoppedEventArgs e)
		{
			Application.Current.ModalPopped -= Current_ModalPopped;
			RaiseNavigatedFrom(e.Modal);
			RaiseNavigatedTo(CurrentPage);
		}

		///	<summary>
		///	Trigger when a Modal has been pushed
		///	</summary>
		private void Current_ModalPushed(object sender, ModalPushedEventArgs e)
		{
			Application.Current.ModalPushed -= Current_ModalPushed;
			RaiseNavigatedFrom(CurrentPage);
			RaiseNavigatedTo(e.Modal);
			_isPageChanging = false;
		}


		///	<summary>
		///	Navigate to a previous page. If page isModal, set this variable at true
		///	</summary>
		public async void NavigateToPrevious(bool isModal, NavigationParameters parameters, bool animated)
		{
			if (NavigationPage != null)
			{
				if (parameters != null)
					_container.RegisterInstance(parameters);

				if (!isModal)
				{
					if (!(CurrentPage is GenericPage) || !((GenericPage)CurrentPage).SendBackButtonPressed())
						await NavigationPage.Navigation.PopAsync(animated);
				}
				else
				{
					await NavigationPage.Navigation.PopModalAsync(animated);
				}
			}
			else
			{
				throw new Exception("No NavigationPage detected, be sure to call SetRootPage before navigating");
			}
		}

		///	<summary>
		///	Navigate to the root page
		///	</summary>
		public async void NavigateToRoot(NavigationParameters parameters)
		{
			if (NavigationPage != null)
			{
				if (parameters != null)
					_container.RegisterInstance(parameters);

				await NavigationPage.Navigation.PopToRootAsync();
			}
			else
			{
				throw new Exception("No NavigationPage detected, be sure to call SetRootPage before navigating");
			}
		}
		#endregion

		#region Others
		///	<summary>
		///	Type: MasterDetailPage, NavigationPage, TabbedPage, CarouselPage, this call the MainPage in the current application
		///	</summary>
		public void SetRootPage(Type page, bool addNavigationBar)
		{
			if (typeof(MasterDetailPage).GetTypeInfo().IsAssignableFrom(page.GetTypeInfo()) || typeof(NavigationPage).GetTypeInfo().IsAssignableFrom(page.GetTypeInfo()))
				Application.Current.MainPage = _container.Resolve(page) as Page;
			else if (typeof(TabbedPage).GetTypeInfo().IsAssignableFrom(page.GetTypeInfo()) || typeof(CarouselPage).GetTypeInfo().IsAssignableFrom(page.GetTypeInfo()))
			{
				if (addNavigationBar)
					Application.Current.MainPage = new NavigationPage(_container.Resolve(page) as Page);
				else
					Application.Current.MainPage = _container.Resolve(page) as Page;
			}
			else
			{
				if (addNavigationBar)
					Application.Current.MainPage = new NavigationPage(_container.Resolve(page) as Page);
				else
					Application.Current.MainPage = _container.Resolve(page) as Page;
			}
			CleanStack();
			InitNavigation(Application.Current.MainPage);
		}


		///	<summary>
		///	Page: MasterDetailPage, NavigationPage, TabbedPage, CarouselPage, this call the MainPage in the current application
		///	</summary>
		public void SetRootPage(Page page, bool addNavigationBar)
		{
			if (typeof(MasterDetailPage).GetTypeInfo().IsAssignableFrom(page.GetType().GetTypeInfo()) || typeof(NavigationPage).GetTypeInfo().IsAssignableFrom(page.GetType().GetTypeInfo()))
				Application.Current.MainPage = page;
			else if (typeof(TabbedPage).GetTypeInfo().IsAssignableFrom(page.GetType().GetTypeInfo()) || typeof(CarouselPage).GetTypeInfo().IsAssignableFrom(page.GetType().GetTypeInfo()))
			{
				if (addNavigationBar)
					Application.Current.MainPage = new NavigationPage(page);
				else
					Application.Current.MainPage = page;
			}
			else
			{
				if (addNavigationBar)
					Application.Current.MainPage = new NavigationPage(page);
				else
					Application.Current.MainPage = page;
			}
			CleanStack();
			InitNavigation(Application.Current.MainPage);
		}
		#endregion


		#region Navigation changed handlers
		///	<summary>
		///	Trigger when a page has been popped
		///	</summary>
		private void navigationPage_Popped(object sender, NavigationEventArgs e)
		{
			IViewModel oldPage = CurrentPage.BindingContext as IViewModel;

			if (NavigationMode == NavigationMode.Normal)
				Pages.Remove(CurrentPage);

			RaiseNavigatedFrom(CurrentPage);

			if (typeof(MasterDetailPage).GetTypeInfo().IsAssignableFrom(NavigationPage.CurrentPage.GetType().GetTypeInfo()))
				CurrentPage = (NavigationPage.CurrentPage as MasterDetailPage).Detail;
			else
				CurrentPage = NavigationPage.CurrentPage;

			RaiseNavigatedTo(CurrentPage);

			if (oldPage != null && oldPage.MustReloadData)
			{
				var pageViewModel = CurrentPage.BindingContext as IViewModel;
				if (pageViewModel != null)
					pageViewModel.LoadData(_container.Resolve<NavigationParameters>());
			}
		}

		///	<summary>
		///	Trigger when a page has been pushed
		///	</summary>
		private void navigationPage_Pushed(object sender, NavigationEventArgs e)
		{

			RaiseNavigatedFrom(CurrentPage);
			if (typeof(MasterDetailPage).GetTypeInfo().IsAssignableFrom(NavigationPage.CurrentPage.GetType().GetTypeInfo()))
				CurrentPage = (NavigationPage.CurrentPage as MasterDetailPage).Detail;
			else
				CurrentPage = NavigationPage.CurrentPage;

			if (!Pages.Contains(CurrentPage))
			{
				Pages.Add(CurrentPage);
			}

			RaiseNavigatedTo(CurrentPage);
			_isPageChanging = false;

		}

		///	<summary>
		///	Trigger when a page has been set as root page
		///	</summary>
		private void navigationPage_PoppedToRoot(object sender, NavigationEventArgs e)
		{

			foreach (Page page in Pages.Where(x => Pages.IndexOf(x) != 0).ToList())
			{
				if (NavigationMode == NavigationMode.Normal)
					Pages.Remove(page);
			}
			RaiseNavigatedFrom(CurrentPage);
			if (typeof(MasterDetailPage).GetTypeInfo().IsAssignableFrom(NavigationPage.CurrentPage.GetType().GetTypeInfo()))
				CurrentPage = (NavigationPage.CurrentPage as MasterDetailPage).Detail;
			else
				CurrentPage = NavigationPage.CurrentPage;

			RaiseNavigatedTo(CurrentPage);
		}

		#endregion

		#region Call Events Navigation

		///	<summary>
		///	Call the new current Page OnNavigatedTo method
		///	</summary>
		private void RaiseNavigatedTo(Page page)
		{
			if (page != null)
			{
				var pageViewModel = page.BindingContext as INavigated;

				if (pageViewModel != null)
				{
					var navigationParameters = _container.Resolve<NavigationParameters>();
					pageViewModel.NavigatedTo(navigationParameters);
				}
			}
		}

		///	<summary>
		///	Call the old current Page OnNavigatedFrom method
		///	</summary>
		private void RaiseNavigatedFrom(Page page)
		{
			if (page != null)
			{
				var pageViewModel = page.BindingContext as INavigated;

				if (pageViewModel != null)
				{
					pageViewModel.NavigatedFrom();
				}
			}
		}

		///	<summary>
		///	Clean the current PagesManager, called every SetRootPage
		///	</summary>
		public void CleanStack()
		{
			if (Pages != null)
				Pages.Clear();


			MasterDetailPage = null;
			if (TabbedPage != null)
				TabbedPage.CurrentPageChanged -= TabbedPage_CurrentPageChanged;
			TabbedPage = null;
			if (CarouselPage != null)
				CarouselPage.CurrentPageChanged -= carouselPage_CurrentPageChanged;
			CarouselPage = null;
			if (NavigationPage != null)
				UnsubscribeNavigationEvents();

			NavigationPage = null;
			CurrentPage = null;
		}

		private void UnsubscribeNavigationEvents()
		{
			NavigationPage.PoppedToRoot -= navigationPage_PoppedToRoot;
			NavigationPage.Popped -= navigationPage_Popped;
			NavigationPage.Pushed -= navigationPage_Pushed;
		}

		#endregion
	}
}
