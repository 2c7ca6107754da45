/*
 * Stand-in for the phone's part of Xamarin.Forms (what Forms.Init, the activity and the page
 * renderers of a platform head do), so that an Application and its pages run on this machine.
 * One UI thread with its own SynchronizationContext runs all Xamarin.Forms work; the loaded
 * application gets its start, its pages are made platform-enabled, laid out on a 411x823 screen and
 * told when they appear and disappear, and its alerts and action sheets are kept open until a hook
 * or a renderer answers them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinFormsPlatform
{
    /// <summary>
    /// The platform: Init once, then Start the application and drive it through Invoke/InvokeAsync.
    /// </summary>
    public static class Platform
    {
        #region UI thread

        private static readonly Queue<Action> _queue = new Queue<Action>();
        private static readonly object _initLock = new object();
        private static bool _busy;
        private static long _idleSince;

        /// <summary>
        /// The thread every Xamarin.Forms call runs on.
        /// </summary>
        public static Thread UiThread { get; private set; }

        /// <summary>
        /// Exceptions that escaped to the UI thread's loop (e.g. from an async void); each is also printed.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>
        /// Sets Device.PlatformServices and Device.Info, registers the system resources and starts the
        /// UI thread. Calling it again does nothing.
        /// </summary>
        public static void Init()
        {
            lock (_initLock)
            {
                if (UiThread != null)
                    return;
                Device.PlatformServices = new PlatformServices();
                Device.Info = new ScreenInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                MessagingCenter.Subscribe<Page, AlertArguments>(_initLock, Page.AlertSignalName, (page, arguments) => Open(new Alert(arguments)));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(_initLock, Page.ActionSheetSignalName, (page, arguments) => Open(new Alert(arguments)));
                UiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                UiThread.Start();
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            while (true)
            {
                Action action;
                lock (_queue)
                {
                    while (_queue.Count == 0)
                    {
                        if (_busy)
                            _idleSince = Environment.TickCount64;
                        _busy = false;
                        Monitor.Wait(_queue);
                    }
                    action = _queue.Dequeue();
                    _busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    lock (Errors)
                        Errors.Add(e);
                    Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
                }
            }
        }

        /// <summary>
        /// Queues the action on the UI thread.
        /// </summary>
        public static void Post(Action action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>
        /// Runs the action on the UI thread, waits for it and throws what it threw.
        /// </summary>
        public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>
        /// Runs the function on the UI thread, waits for it and returns its result or throws what it threw.
        /// </summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == UiThread)
                return func();
            var done = new ManualResetEventSlim();
            T result = default;
            ExceptionDispatchInfo error = null;
            Post(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            done.Wait();
            error?.Throw();
            return result;
        }

        /// <summary>
        /// Starts the asynchronous function on the UI thread (its awaits come back to it); the task ends with it.
        /// </summary>
        public static Task InvokeAsync(Func<Task> func) => InvokeAsync(async () => { await func(); return true; });

        /// <summary>
        /// Starts the asynchronous function on the UI thread (its awaits come back to it); the task ends with it.
        /// </summary>
        public static Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try { result.SetResult(await func()); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task;
        }

        /// <summary>
        /// Waits (off the UI thread) until the UI queue has been empty for quietMilliseconds, so that work
        /// coming back from short delays or requests is done too. False when timeoutMilliseconds ran out.
        /// </summary>
        public static bool WaitIdle(int quietMilliseconds = 100, int timeoutMilliseconds = 30000)
        {
            long end = Environment.TickCount64 + timeoutMilliseconds;
            while (true)
            {
                lock (_queue)
                {
                    if (!_busy && _queue.Count == 0 && Environment.TickCount64 - _idleSince >= quietMilliseconds)
                        return true;
                }
                if (Environment.TickCount64 > end)
                    return false;
                Thread.Sleep(10);
            }
        }

        private class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Platform.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        #endregion

        #region Application and pages

        private static Application _application;
        private static List<Page> _shownPages = new List<Page>();
        private static bool _refreshing, _dirty;

        /// <summary>
        /// The pages on screen, outermost first (a NavigationPage and its current page, a MasterDetailPage
        /// with its master and detail, the top modal page instead of the main page).
        /// </summary>
        public static IReadOnlyList<Page> ShownPages => _shownPages;

        /// <summary>
        /// The page the user sees now: the innermost shown page, the master when it is presented.
        /// </summary>
        public static Page CurrentPage => Invoke(() => Leaf(Root()));

        /// <summary>
        /// Inits the platform, creates the application on the UI thread and loads it.
        /// </summary>
        public static T Start<T>(Func<T> create) where T : Application
        {
            Init();
            return Invoke(() =>
            {
                T application = create();
                LoadApplication(application);
                return application;
            });
        }

        /// <summary>
        /// Shows the application as a platform head does: its elements become platform-enabled, it gets
        /// its start and its main page appears. Replaces the application loaded before.
        /// </summary>
        public static void LoadApplication(Application application) => Invoke(() =>
        {
            if (_application != null)
            {
                _application.DescendantAdded -= OnDescendantAdded;
                _application.PropertyChanged -= OnApplicationPropertyChanged;
                _application.ModalPushed -= OnModalChanged;
                _application.ModalPopped -= OnModalChanged;
            }
            _application = application;
            _shownPages = new List<Page>();
            application.DescendantAdded += OnDescendantAdded;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushed += OnModalChanged;
            application.ModalPopped += OnModalChanged;
            EnableTree(application);
            application.SendStart();
            Refresh();
        });

        /// <summary>
        /// The hardware back button: the top modal page, else the main page, gets SendBackButtonPressed;
        /// a modal page that does not handle it is popped. False when nothing handled it (the app would close).
        /// </summary>
        public static bool SendBackButtonPressed() => Invoke(() =>
        {
            var modals = _application.NavigationProxy.ModalStack;
            if (modals.Count == 0)
                return _application.MainPage?.SendBackButtonPressed() ?? false;
            if (!modals[modals.Count - 1].SendBackButtonPressed())
                _application.MainPage.Navigation.PopModalAsync();
            return true;
        });

        private static Page Root()
        {
            var modals = _application?.NavigationProxy.ModalStack;
            return modals == null ? null : modals.Count > 0 ? modals[modals.Count - 1] : _application.MainPage;
        }

        private static Page Leaf(Page page)
        {
            if (page is FlyoutPage flyout)
                return Leaf(flyout.IsPresented ? flyout.Flyout : flyout.Detail);
            if (page is IPageContainer<Page> container && container.CurrentPage != null)
                return Leaf(container.CurrentPage);
            return page;
        }

        private static void AddShown(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                AddShown(flyout.Flyout, pages);
                AddShown(flyout.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
                AddShown(container.CurrentPage, pages);
        }

        /// <summary>
        /// Lays out the shown root page on the screen and sends Disappearing to the pages that left the
        /// screen (innermost first), then Appearing to those that came (outermost first).
        /// </summary>
        private static void Refresh()
        {
            _dirty = true;
            if (_refreshing || _application == null)
                return;
            _refreshing = true;
            try
            {
                while (_dirty)
                {
                    _dirty = false;
                    var root = Root();
                    var pages = new List<Page>();
                    AddShown(root, pages);
                    root?.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
                    var gone = _shownPages.Except(pages).Reverse().ToList();
                    var come = pages.Except(_shownPages).ToList();
                    _shownPages = pages;
                    foreach (var page in gone)
                        page.SendDisappearing();
                    foreach (var page in come)
                        page.SendAppearing();
                }
            }
            finally
            {
                _refreshing = false;
            }
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement visualElement)
            {
                visualElement.IsPlatformEnabled = true;
                visualElement.FocusChangeRequested -= OnFocusChangeRequested;
                visualElement.FocusChangeRequested += OnFocusChangeRequested;
            }
            if (element is Page page)
            {
                page.PropertyChanged -= OnPagePropertyChanged;
                page.PropertyChanged += OnPagePropertyChanged;
            }
            if (element is FlyoutPage flyout)
            {
                flyout.BackButtonPressed -= OnFlyoutBackButtonPressed;
                flyout.BackButtonPressed += OnFlyoutBackButtonPressed;
            }
        }

        /// <summary>
        /// The back button closes an open menu, as the phone's drawer does.
        /// </summary>
        private static void OnFlyoutBackButtonPressed(object sender, BackButtonPressedEventArgs e)
        {
            var flyout = (FlyoutPage)sender;
            if (!flyout.IsPresented)
                return;
            flyout.IsPresented = false;
            e.Handled = true;
        }

        /// <summary>
        /// Focus() and Unfocus() succeed at once, as on a phone where the control takes or leaves the focus.
        /// </summary>
        private static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            SetFocus((VisualElement)sender, e.Focus);
            e.Result = true;
        }

        /// <summary>
        /// Sets IsFocused as a control's renderer does, raising Focused or Unfocused.
        /// </summary>
        public static void SetFocus(VisualElement element, bool focused) =>
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        private static void EnableTree(Element element)
        {
            Enable(element);
            foreach (var child in element.LogicalChildren)
                EnableTree(child);
        }

        private static void OnDescendantAdded(object sender, ElementEventArgs e) => Enable(e.Element);

        private static void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && _application.MainPage != null)
            {
                EnableTree(_application.MainPage);
                Refresh();
            }
        }

        private static void OnModalChanged(object sender, EventArgs e)
        {
            if (e is ModalPushedEventArgs pushed)
                EnableTree(pushed.Modal);
            Refresh();
        }

        private static void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "Flyout" || e.PropertyName == "Master")
                Refresh();
        }

        #endregion

        #region Alerts and addresses

        /// <summary>
        /// Every alert and action sheet shown, in order.
        /// </summary>
        public static List<Alert> Alerts { get; } = new List<Alert>();

        /// <summary>
        /// The alert or action sheet on top of the screen, null when none is open.
        /// </summary>
        public static Alert OpenAlert => Invoke(() => Alerts.LastOrDefault(alert => alert.IsOpen));

        /// <summary>
        /// Answers DisplayAlert: gets the alert, returns "ok", "cancel" or a button's text, or null to leave it open.
        /// </summary>
        public static Func<Alert, string> AlertHandler { get; set; }

        /// <summary>
        /// Answers DisplayActionSheet: gets the sheet, returns a button's text or "cancel", or null to leave it open.
        /// </summary>
        public static Func<Alert, string> ActionSheetHandler { get; set; }

        private static void Open(Alert alert) => Post(() =>
        {
            Alerts.Add(alert);
            string answer = (alert.IsActionSheet ? ActionSheetHandler : AlertHandler)?.Invoke(alert);
            if (answer != null)
                alert.Answer(answer);
        });

        /// <summary>
        /// Every address given to Device.OpenUri, in order.
        /// </summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>
        /// Raised when the app opens an address (Device.OpenUri).
        /// </summary>
        public static event Action<Uri> UriOpened;

        internal static void OpenUri(Uri uri)
        {
            OpenedUris.Add(uri);
            UriOpened?.Invoke(uri);
        }

        #endregion
    }
}
