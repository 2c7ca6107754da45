/*
 * The app's start and shell, used as a user uses them: first start, returning start, the menu,
 * change of country, app link, push registration, no connection.
 */
using Xunit;

namespace CyviTec.Tests.App
{
    public class ShellTests
    {
        [Fact]
        public void FirstStartOnboardsChoosesCountryAndShowsTheMapWithItsMenu()
        {
            var user = new User();
            user.WaitFor("THE CAR PARK LOCATOR");
            user.Tap("SKIP");
            user.Tap("button Belgium");
            user.Tap("button Confirm");
            var map = user.WaitFor("pin 101: Grand-Place");
            Assert.Contains("pin 201: Opéra", map);

            user.Do("menu");
            var menu = user.WaitFor("Settings");
            Assert.Contains("Price simulator", menu);
            Assert.DoesNotContain("Log out", menu);
        }
    }
}
