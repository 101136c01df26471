/*
 * Checks that the main page lists the books on launch and that About and Settings open from the
 * application bar.
 */
using Xunit;

namespace IBook.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void LaunchingListsTheBooksOfDetail()
        {
            var phone = Phone.LaunchNew();

            Assert.Contains("Contents[0]: 晨光集\nContents[1]: 远方的信\n", phone.Screen());
        }

        [Fact]
        public void AboutAndSettingsOpenFromTheAppBar()
        {
            var phone = Phone.LaunchNew();

            phone.Click("about");
            // About shows the app's version string.
            Assert.Contains("Version:1.0.0.120602", phone.Screen());
            phone.Back();
            phone.Click("settings");
            Assert.StartsWith("== Setting ==\nIBOOK\nsettings\n", phone.Screen());
        }
    }
}
