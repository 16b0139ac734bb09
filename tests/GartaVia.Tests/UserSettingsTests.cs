/*
 * Checks that the date and speed display formats, when stored as 0, are picked from the current UI
 * culture and written back to Settings.Default, so that a later culture change leaves them alone
 * until they are reset to 0.
 */
using System.Globalization;
using System.Threading;
using GartaVia.Common;
using GartaVia.Player;
using GartaVia.Properties;
using Xunit;

namespace GartaVia.Tests
{
    public class UserSettingsTests
    {
        /// <summary>
        /// Switches the thread's UI culture for the action only; the finally restores it even when
        /// an assertion inside fails.
        /// </summary>
        static void WithUICulture(string name, System.Action action)
        {
            var saved = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
            try { action(); }
            finally { Thread.CurrentThread.CurrentUICulture = saved; }
        }

        [Fact]
        public void DisplayFormats_UnsetFollowTheUICulture_ThenStay()
        {
            // Zero marks both settings as not chosen, which makes the getters look at the culture.
            Settings.Default.DisplayDateFormatType = 0;
            Settings.Default.DisplaySpeedFormatType = 0;
            WithUICulture("ja-JP", () =>
            {
                Assert.Equal(DisplayDateFormatType.DisplayDateFormatYmd, UserSettings.GetDisplayDateFormat());
                Assert.Equal(DisplaySpeedFormatType.DisplaySpeedFormatKph, UserSettings.GetDisplaySpeedFormat());
            });
            // Outside the ja-JP block, the settings still hold the culture-based choice the
            // getters stored.
            Assert.Equal((int)DisplayDateFormatType.DisplayDateFormatYmd, Settings.Default.DisplayDateFormatType);
            Assert.Equal((int)DisplaySpeedFormatType.DisplaySpeedFormatKph, Settings.Default.DisplaySpeedFormatType);

            WithUICulture("en-US", () =>
            {
                // the stored choice is kept
                Assert.Equal(DisplayDateFormatType.DisplayDateFormatYmd, UserSettings.GetDisplayDateFormat());
                Assert.Equal(DisplaySpeedFormatType.DisplaySpeedFormatKph, UserSettings.GetDisplaySpeedFormat());

                // Resetting to zero makes the getters consult the culture again, now en-US.
                Settings.Default.DisplayDateFormatType = 0;
                Settings.Default.DisplaySpeedFormatType = 0;
                Assert.Equal(DisplayDateFormatType.DisplayDateFormatMdy, UserSettings.GetDisplayDateFormat());
                Assert.Equal(DisplaySpeedFormatType.DisplaySpeedFormatMph, UserSettings.GetDisplaySpeedFormat());
            });
        }
    }
}
