/*
 * Runs the app through AppSession as a user meets it. Two runs on one session check that the first
 * start is remembered, and an environment variable is set so the companion check fails and the app
 * sends the user to its store page.
 */
using Xunit;

namespace NevoSmart.Tests
{
    // The start as a user meets it: the welcome screen, the tour, the main view; the next start goes
    // straight to the main view with the saved configuration.
    public class StartTests
    {
        [Fact]
        public void FirstStartLeadsThroughTheTourToTheMainViewAndIsRemembered()
        {
            using var app = new AppSession();
            // A single run with two dumps: one while the welcome screen and tour show, and one
            // after "Skip" reaches the main view.
            string first = app.Run("wait 6000", "screen", "tap 1139 764", "wait 1500", "tap 1204 30", "wait 3000", "screen");
            Assert.Contains("FirstTimeLaunchScreen", first);
            Assert.Contains("NevoSmartTurnWizardLandscapeView", first);
            // LastIndexOf keeps only the final dump, so names from the first screen cannot satisfy
            // the next asserts.
            string main = first.Substring(first.LastIndexOf("> screen"));
            Assert.Contains("\"Living Room\"", main);
            // The trailing " [" matches a view node with its bounds, not other mentions of the
            // screen's name.
            Assert.DoesNotContain("FirstTimeLaunchScreen [", main);

            // A second Run on the same session is the next start, with the data saved by the
            // first.
            string next = app.Run("wait 6000", "screen");
            Assert.DoesNotContain("FirstTimeLaunchScreen [", next);
            Assert.Contains("\"Living Room\"", next);
        }

        [Fact]
        public void WithoutTheCompanionServiceOkOpensItsMarketPageAndEndsTheApp()
        {
            using var app = new AppSession();
            // Names a different package so the companion is not found. The finally block clears
            // the variable so other tests in the process see the default.
            System.Environment.SetEnvironmentVariable("NEVO_COMPANION", "com.other.companion");
            try
            {
                string run = app.Run("wait 6000", "dialog OK", "wait 1000");
                Assert.Contains("Tap OK to install it.", run);
                Assert.Contains("[intent] start activity android.intent.action.VIEW data=market://details?id=com.fentetro.companion", run);
                Assert.Contains("[system] exit 0", run);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("NEVO_COMPANION", null);
            }
        }
    }
}
