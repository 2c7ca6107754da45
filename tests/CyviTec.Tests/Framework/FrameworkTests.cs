/*
 * The framework jobs the app relies on, through the framework's own classes on the platform
 * stand-in: persistence, DataManager, BaseServiceAgent, navigation, CallAuthorizedService, alerts.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Plugin.Settings;
using TalraNix.Communication.Classes;
using TalraNix.Communication.Exceptions;
using TalraNix.Communication.Models;
using TalraNix.Core.Classes;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.UI.CustomControls;
using Xamarin.Forms;
using Xunit;
using Platform = XamarinFormsPlatform.Platform;

namespace CyviTec.Tests.Framework
{
    public class FrameworkTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts a new app, with a new
        /// shell and an empty Handled list.
        /// </summary>
        private readonly FrameworkApp _app = Platform.Start(() => new FrameworkApp());
        /// <summary>
        /// The cast holds because FrameworkApp registers TestShell as the shell view model.
        /// </summary>
        private TestShell Shell => (TestShell)TalraNixApplication.ShellViewModel;
        /// <summary>
        /// This must be read on the UI thread, which is why tests wrap it in Platform.Invoke.
        /// </summary>
        private TestViewModel CurrentViewModel => (TestViewModel)Platform.CurrentPage.BindingContext;

        [Fact]
        public async Task PersistentPropertiesAreSavedAndLoadedBackPlainAndEncrypted()
        {
            await Platform.InvokeAsync(async () =>
            {
                await Shell.SavePersistentPropertyAsync("Plain", new List<int> { 1, 2 });
                await Shell.SavePersistentPropertyAsync("Secret", "contract-password", true);
                await Shell.SavePersistentPropertyFromFileAsync("InFile", "file value", true);

                Assert.Equal(new List<int> { 1, 2 }, await Shell.LoadPersistentPropertyAsync<List<int>>("Plain"));
                Assert.Equal("contract-password", await Shell.LoadPersistentPropertyAsync<string>("Secret", null, true));
                // The encrypted value must not appear as plain text in the settings store.
                Assert.DoesNotContain("contract-password", CrossSettings.Current.GetValueOrDefault("Secret", ""));
                Assert.Equal("file value", await Shell.LoadPersistentPropertyFromFileAsync<string>("InFile", null, true));
                // A key that was never saved returns the default that was passed, here "none".
                Assert.Equal("none", await Shell.LoadPersistentPropertyAsync("Missing", "none"));
            });
        }

        [Fact]
        public async Task DataManagerServesFromServiceCacheRefreshAndEmbeddedFallback()
        {
            await Platform.InvokeAsync(async () =>
            {
                var calls = 0;
                // Each service call increments calls, so the returned text shows how many times
                // the service actually ran.
                var manager = new DataManager<List<string>>(() => Task.FromResult(new List<string> { "call " + ++calls }), Shell, "Parkings");
                var updates = 0;
                manager.DataUpdated += (s, e) => updates++;
                // The first call has nothing cached, so it runs the service once and yields "call
                // 1".
                Assert.Equal(new[] { "call 1" }, await manager.GetData(true, true));

                // A new manager starts from the file cache, and serves it without calling the service.
                var cached = new DataManager<List<string>>(() => throw new InvalidOperationException(), Shell, "Parkings");
                // The same key "Parkings" and a service that always throws: the only way to get
                // "call 1" is from what the first manager saved.
                Assert.Equal(new[] { "call 1" }, await cached.GetData(false, false, null, false));

                await manager.RefreshData();
                Assert.Equal(new[] { "call 2" }, manager.Data);
                // Two updates means DataUpdated fired for the first load and again for the
                // refresh.
                Assert.Equal(2, updates);

                // No data anywhere and a failing service: the embedded resource is the answer.
                Exception failure = null;
                // Nothing is stored under "Empty" and the service fails, so only the embedded JSON
                // resource can supply the data.
                var fallback = new DataManager<List<string>>(() => throw new InvalidOperationException("down"), Shell, "Empty",
                    localJsonPath: "CyviTec.Tests.Framework.Fallback.json", localJsonAssembly: typeof(FrameworkTests).Assembly);
                Assert.Equal(new[] { "embedded" }, await fallback.GetData(true, false, ex => failure = ex));
                // The callback received the service's own exception, not a wrapped one.
                Assert.Equal("down", failure.Message);
            });
        }

        /// <summary>
        /// Exposes the protected BaseServiceAgent calls so tests can drive them against a handler
        /// that returns canned answers.
        /// </summary>
        private class Agent : BaseServiceAgent
        {
            public Agent(HttpStatusCode status, string body) : this(Client(new Answer(status, body))) { }

            public Agent(HttpClient client) : base(client) { }

            public static HttpClient Client(HttpMessageHandler answer) => new HttpClient(answer) { BaseAddress = new Uri("http://agent.test/") };

            public Task<T> Get<T>(string token = "token") => ExecuteGetAsync<T>("values", token);

            public T PlainNow<T>() => ExecuteGetWithoutServiceResult<T>("values", "token");

            /// <summary>
            /// The call blocks on .Result inside the delegate, so this path covers a synchronous
            /// send wrapped in the async helper.
            /// </summary>
            public Task<T> Plain<T>() => ExecuteWithoutServiceResultAsync<T>(() => _httpClient.GetAsync("values").Result);

            public class Answer : HttpMessageHandler
            {
                private readonly HttpStatusCode _status;
                private readonly string _body;
                public readonly List<string> Tokens = new List<string>();

                public Answer(HttpStatusCode status, string body) { _status = status; _body = body; }

                protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
                {
                    // The assertion accepts either no header at all or exactly "Bearer token"; any
                    // other token fails the request.
                    Assert.Equal("Bearer token", request.Headers.Authorization?.ToString() ?? "Bearer token");
                    // Records the header of every request, or null when there is none, in the
                    // order the requests were sent.
                    Tokens.Add(request.Headers.Authorization?.ToString());
                    // Answers later, on another thread, as a server does.
                    return Task.Run(() => new HttpResponseMessage(_status) { Content = new StringContent(_body) });
                }
            }
        }

        [Fact]
        public async Task ServiceAgentTurnsStatusesAndEnvelopesIntoValuesAndExceptions()
        {
            // Envelope type 1 unwraps ServiceResultData into the result.
            Assert.Equal(42, await new Agent(HttpStatusCode.OK, "{\"ServiceResultType\":1,\"ServiceResultData\":42}").Get<int>());
            // The Plain path reads the body directly with no envelope, and accepts 201 as success.
            Assert.Equal(7, await new Agent(HttpStatusCode.Created, "7").Plain<int>());

            var failure = await Assert.ThrowsAsync<ServiceException>(() =>
                new Agent(HttpStatusCode.OK, "{\"ServiceResultType\":0,\"ServiceException\":{\"ServiceExceptionMessage\":\"unknown\",\"ErrorCode\":\"E1\"}}").Get<int>());
            // Envelope type 0 becomes a ServiceException carrying the server's message and error
            // code.
            Assert.Equal(("unknown", "E1"), (failure.Message, failure.ErrorCode));
            // Type 0 with no exception details gives the fixed message "JSON ERROR".
            Assert.Equal("JSON ERROR", (await Assert.ThrowsAsync<ServiceException>(() => new Agent(HttpStatusCode.OK, "{\"ServiceResultType\":0}").Get<int>())).Message);

            await Assert.ThrowsAsync<UnauthorizedException>(() => new Agent(HttpStatusCode.Unauthorized, "").Get<int>());
            // A 500 becomes UnexpectedException with the response body as its message.
            Assert.Equal("broken", (await Assert.ThrowsAsync<UnexpectedException>(() => new Agent(HttpStatusCode.InternalServerError, "broken").Plain<int>())).Message);
            // With an empty body the message is the status name, here "NotFound".
            Assert.Equal("NotFound", (await Assert.ThrowsAsync<UnexpectedException>(() => new Agent(HttpStatusCode.NotFound, "").Get<int>())).Message);
        }

        [Fact]
        public async Task ServiceAgentsSharingAClientSendOnlyTheirOwnToken()
        {
            // Both agents share one handler and one client, so the recorded tokens come from the
            // same place.
            var answer = new Agent.Answer(HttpStatusCode.OK, "{\"ServiceResultType\":1,\"ServiceResultData\":1}");
            var client = Agent.Client(answer);
            await new Agent(client).Get<int>("token");
            await new Agent(client).Get<int>(null);
            // The second agent, which passes a null token, must send no header, which shows the
            // first agent's token did not stay on the shared client.
            Assert.Equal(new[] { "Bearer token", null }, answer.Tokens);
        }

        /// <summary>
        /// Stands in for a UI thread that is blocked in the call: any continuation posted back to
        /// it is dropped.
        /// </summary>
        private class BusyUiThread : System.Threading.SynchronizationContext
        {
            // The thread is blocked in the call: nothing posted to it runs until the call returns.
            public override void Post(System.Threading.SendOrPostCallback d, object state) { }
        }

        [Fact]
        public void ServiceAgentSynchronousCallReturnsOnAThreadWithASynchronizationContext()
        {
            var agent = new Agent(HttpStatusCode.OK, "5");
            var result = 0;
            var ui = new System.Threading.Thread(() =>
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new BusyUiThread());
                // If the synchronous call waited for a continuation on this thread's context, it
                // would hang here.
                result = agent.PlainNow<int>();
            }) { IsBackground = true };
            ui.Start();
            // Join times out after 10 seconds, which turns a deadlock into a test failure instead
            // of a stuck run.
            Assert.True(ui.Join(TimeSpan.FromSeconds(10)));
            Assert.Equal(5, result);
        }

        [Fact]
        public async Task TimerStartedAgainAfterACancelFinishesOnlyAfterItsOwnDelay()
        {
            var finished = 0;
            var timer = new Timer();
            timer.InitializeTimer(() => finished++);
            // The checks at 1.5 s and 3 s treat the arguments as seconds.
            timer.StartTimer(1);
            timer.CancelTimer();
            timer.StartTimer(2);
            await Task.Delay(1500);
            // At 1.5 s the cancelled 1 s start must not have fired, and the 2 s start is not yet
            // due.
            Assert.Equal(0, finished);
            await Task.Delay(1500);
            // By 3 s only the second start has fired, exactly once.
            Assert.Equal(1, finished);
        }

        [Fact]
        public void NavigationPushesPopsAndReportsNavigatedToAndFrom()
        {
            var home = Platform.Invoke(() => CurrentViewModel);
            Assert.IsType<NavigationPage>(_app.MainPage);

            var parameters = new NavigationParameters();
            parameters.Parameters.Add("ParkingsSelected", 12);
            Platform.Invoke(() => Shell.NavigateToPage(typeof(DetailPage), false, parameters));
            // WaitIdle lets the queued navigation work finish before the test looks at the page.
            Platform.WaitIdle();
            Assert.IsType<DetailPage>(Platform.CurrentPage);
            Assert.Equal(new[] { "to ParkingsSelected" }, Platform.Invoke(() => CurrentViewModel).Navigations);
            // The home view model's last entry must be "from", since it was left for the detail
            // page.
            Assert.Equal("from", home.Navigations[home.Navigations.Count - 1]);

            Platform.Invoke(() => Shell.NavigateToPrevious());
            Platform.WaitIdle();
            // Going back returns the same view model instance, not a newly built one.
            Assert.Same(home, Platform.Invoke(() => CurrentViewModel));

            Platform.Invoke(() => Shell.NavigateToModulePage(typeof(DetailPage).AssemblyQualifiedName));
            Platform.WaitIdle();
            Platform.Invoke(() => Shell.NavigateToPage(typeof(HomePage)));
            Platform.WaitIdle();
            // The stack holds home, the detail page opened by assembly-qualified name, and home
            // pushed again: three pages.
            Assert.Equal(3, _app.MainPage.Navigation.NavigationStack.Count);

            Platform.Invoke(() => Shell.NavigateToRoot());
            Platform.WaitIdle();
            Assert.Same(home, Platform.Invoke(() => CurrentViewModel));
            // Going back to the root also trims the pages manager down to one page.
            Assert.Single(Shell.PagesManager.Pages);
        }

        [Fact]
        public void ContentViewIsNavigatedToOnTheUiThreadInAPageWithoutNavigationBar()
        {
            var viewModel = Platform.Invoke(() => CurrentViewModel);
            // Replaces the root with a GenericPage, a page without a navigation bar, before
            // content is shown inside it.
            Platform.Invoke(() => Shell.SetRootPage(new GenericPage(new GenericPageContentView { Title = "Details" }), false));
            Platform.WaitIdle();

            var parameters = new NavigationParameters();
            parameters.Parameters.Add("Hours", 1);
            // The content view shares the home view model, so its Navigations list records this
            // navigation.
            Platform.Invoke(() => Shell.NavigateToContent(new GenericPageContentView { Title = "Opening hours", BindingContext = viewModel }, parameters));
            Platform.WaitIdle();
            Assert.Equal("Opening hours", Platform.CurrentPage.Title);
            Assert.Equal("to Hours", viewModel.Navigations[viewModel.Navigations.Count - 1]);
            // NavigatedTo must have run on the UI thread for this and every earlier navigation.
            Assert.False(viewModel.NavigatedOffUiThread);
        }

        [Fact]
        public async Task CallAuthorizedServiceCountsBusyRetriesAfterRefreshAndRoutesErrors()
        {
            await Platform.InvokeAsync(async () =>
            {
                var viewModel = CurrentViewModel;
                var busyDuringCall = false;
                await viewModel.CallAuthorizedService(async () =>
                {
                    // The inner call finishes while the outer one is still running, so busy must
                    // stay true: nested calls are counted, not simply toggled.
                    await viewModel.CallAuthorizedService(() => Task.CompletedTask);
                    busyDuringCall = viewModel.IsBusy;
                });
                Assert.True(busyDuringCall);
                Assert.False(viewModel.IsBusy);

                // 401: the tokens are refreshed and stored, and the call runs once more.
                Shell.Refresh = () => Task.FromResult(new LoginIdentityServiceResult { access_token = "new", refresh_token = "refresh" });
                var attempts = 0;
                // The first attempt throws 401, the refresh succeeds, and the second attempt
                // returns true.
                Assert.True(await viewModel.CallAuthorizedServiceAsync(() => ++attempts == 1 ? throw new UnauthorizedException() : Task.FromResult(true)));
                Assert.Equal(2, attempts);
                // The refreshed access token is now what the shell hands out.
                Assert.Equal("new", await Shell.GetUserTokenAsync());

                // A second 401, or a refresh that gives nothing, logs the user out.
                Shell.Refresh = () => Task.FromResult<LoginIdentityServiceResult>(null);
                // The refresh gives null, so the user is logged out: the stored token is cleared
                // and "login" is recorded.
                await viewModel.CallAuthorizedService(() => throw new UnauthorizedException());
                Assert.Null(await Shell.GetUserTokenAsync(false));

                await viewModel.CallAuthorizedService(() => throw new ServiceException("refused"));
                await viewModel.CallAuthorizedService(() => throw new InvalidOperationException("bug"));
                Connectivity.Connected = false;
                var called = false;
                // With no connection the delegate is never called; only "no connection" is
                // recorded.
                await viewModel.CallAuthorizedService(() => { called = true; return Task.CompletedTask; });
                Assert.False(called);
            });
            Platform.WaitIdle();
            // WaitIdle first so that any handler queued on the UI thread has run before the order
            // is checked.
            Assert.Equal(new[] { "login", "service: refused", "unhandled: bug", "no connection" }, Shell.Handled);
        }

        [Fact]
        public void CallServiceWithoutConnectionLeavesAnotherCallBusy()
        {
            // AlertHandler is static, so it is cleared in finally to keep other tests from seeing
            // this answer.
            Platform.AlertHandler = alert => "ok";
            try
            {
                var viewModel = Platform.Invoke(() => CurrentViewModel);
                Connectivity.Connected = false;
#pragma warning disable CS0618
                // Busy is set before the call; the call fails for lack of a connection.
                Platform.Invoke(() => { viewModel.SetIsBusy(true); viewModel.CallService(() => Task.CompletedTask); });
#pragma warning restore CS0618
                Platform.WaitIdle();
                Assert.Equal("No connection", Platform.Alerts[Platform.Alerts.Count - 1].Title);
                // The failed call must not clear a busy flag that it did not set itself.
                Assert.True(Platform.Invoke(() => viewModel.IsBusy));
            }
            finally
            {
                Platform.AlertHandler = null;
            }
        }

        [Fact]
        public async Task StoredTokenIsReadOnTheUiThreadAndValidityIsChecked()
        {
            await Platform.InvokeAsync(async () =>
            {
                await Shell.SetUserTokenAsync("stored");
                // Clears the in-memory copy, so the read below must load the token from storage.
                Shell.SetApplicationProperty("UserToken", null);
                await Shell.CheckValidity();
            });
#pragma warning disable CS0618
            // The read starts from a thread-pool thread and runs on the UI thread, where a
            // blocking load could deadlock.
            var read = Task.Run(() => Platform.Invoke(() => Shell.GetUserToken()));
#pragma warning restore CS0618
            // A 10 second wait turns a deadlock into a failure rather than a hang.
            Assert.True(read.Wait(10000));
            Assert.Equal("stored", read.Result);
        }

        [Fact]
        public async Task DataManagerErrorsReachTheShellHandlers()
        {
            await Platform.InvokeAsync(async () =>
            {
                await new DataManager<string>(() => throw new ServiceException("refused"), Shell, "A").GetData(true);
                Connectivity.Connected = false;
                await new DataManager<string>(() => throw new NoConnexionException(), Shell, "B").GetData(true);
            });
            // DataManager passes a ServiceException and a NoConnexionException on to the shell's
            // handlers, in the order they occur.
            Assert.Equal(new[] { "service: refused", "no connection" }, Shell.Handled);
        }

        [Fact]
        public async Task AlertsAreAnsweredAndOkRunsTheAction()
        {
            // The answers are used in turn: one for the message, then cancel and ok for the two
            // dialogs.
            var answers = new Queue<string>(new[] { "ok", "cancel", "ok" });
            Platform.AlertHandler = alert => answers.Dequeue();
            try
            {
                var okCount = 0;
                await Platform.InvokeAsync(async () =>
                {
                    await Shell.ShowMessage("Warning", "NoInternetConnectionMessage");
                    await Shell.ShowOkCancelDialog("Warning", "wannaLogout", "Yes", "No", () => okCount++);
                    await Shell.ShowOkCancelDialog("Warning", "wannaLogout", "Yes", "No", () => okCount++);
                });
                // Only the dialog answered "ok" runs its action.
                Assert.Equal(1, okCount);
                // The message shown first is the third alert from the end of the list, the first
                // of these three.
                Assert.Equal("NoInternetConnectionMessage", Platform.Alerts[Platform.Alerts.Count - 3].Message);
            }
            finally
            {
                Platform.AlertHandler = null;
            }
        }
    }
}
