/*
 * A user of the app: starts it as the phone head of this machine does (against the back-end
 * stand-in of the test run), reads the screens the console renderer prints and types its commands.
 * Elements are found by the text of their printed line, as a user finds them on the screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using CyviTec.Host;
using CyviTec.Tests.Data;
using TalraNix.Infrastructure.Classes;
using Xamarin.Forms;
using XamarinFormsPlatform;

namespace CyviTec.Tests.App
{
    public class User
    {
        public readonly CyviTec.App App;
        public readonly ConsoleRenderer Renderer = new ConsoleRenderer(TextReader.Null, TextWriter.Null);

        /// <summary>
        /// Starts the app; a new user starts with an empty data directory, a returning one keeps the
        /// previous start's.
        /// </summary>
        public User(bool returning = false, string appLink = null, int applicationIdentifier = 0)
        {
            _ = DataServer.Url;
            if (!returning)
            {
                var data = Path.Combine(Path.GetTempPath(), "cyvitec-user-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(data);
                Environment.SetEnvironmentVariable("CYVITEC_DATA", data);
            }
            Environment.SetEnvironmentVariable("CYVITEC_APP", applicationIdentifier.ToString());
            XamarinFormsPlatform.Platform.AlertHandler = null;
            App = PhoneHead.Start(appLink);
            MapConsole.Register(Renderer);
        }

        public static TalraNix.Infrastructure.Interfaces.IShellViewModel Shell => TalraNixApplication.ShellViewModel;

        public string Screen => Renderer.Screen();

        /// <summary>
        /// Waits until the printed screen shows the text, and returns that screen.
        /// </summary>
        public string WaitFor(string text, int timeoutMilliseconds = 20000)
        {
            string screen = null;
            for (var end = DateTime.Now.AddMilliseconds(timeoutMilliseconds); DateTime.Now < end; Thread.Sleep(100))
            {
                screen = Screen;
                if (screen.Contains(text))
                    return screen;
            }
            throw new TimeoutException($"\"{text}\" did not show. The screen:\n{screen}\nErrors: {string.Join("\n", XamarinFormsPlatform.Platform.Errors)}");
        }

        /// <summary>
        /// The number of the first printed element whose line holds the text.
        /// </summary>
        public int NumberOf(string text)
        {
            var line = WaitFor(text).Split('\n').FirstOrDefault(l => l.Contains(text) && Regex.IsMatch(l, @"^\s*\[\d+\]"));
            if (line == null)
                throw new InvalidOperationException($"\"{text}\" is not on an element the user can act on:\n{Screen}");
            return int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
        }

        public void Do(string command) => Renderer.Do(command);

        public void Tap(string text) => Do("tap " + NumberOf(text));

        public void Type(string text, string value) => Do($"type {NumberOf(text)} {value}");

        public void Answer(string button) { WaitFor("--- "); Do("answer " + button); }

        /// <summary>
        /// First start: onboarding skipped, the country chosen, the main map shown.
        /// </summary>
        public static User OnMainScreen(string country = "Belgium", int applicationIdentifier = 0)
        {
            var user = new User(applicationIdentifier: applicationIdentifier);
            user.Tap("SKIP");
            user.Tap("button " + country);
            user.Tap("button Confirm");
            user.WaitFor("pin ");
            return user;
        }
    }
}
