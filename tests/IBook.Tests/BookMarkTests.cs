/*
 * Drives the app through the Phone helpers and a PhoneHost to check bookmarks. They are added
 * while reading, listed with a short excerpt, deleted from a context menu and opened again. Other
 * cases check that they survive closing and switching away followed by a relaunch, and that a
 * directly constructed BookManange writes and reads back values containing quotes and spaces.
 */
using Xunit;

namespace IBook.Tests
{
    public class BookMarkTests
    {
        [Fact]
        public void BookmarksListOpenAndDelete()
        {
            var phone = Phone.LaunchNew();
            Phone.Open(phone, 0);
            phone.Click("bookmark");
            // Turning to page 2 before the second bookmark is what makes the list show the first
            // book twice, as 1/3 and 2/3.
            phone.Click("next");
            phone.Click("bookmark");
            phone.Back();
            Phone.Open(phone, 1);
            phone.Click("bookmark");
            phone.Back();

            phone.Click("bookmarks");
            // Each entry shows the book name, the page over the book's page count, and an indented
            // opening of the page's text ending in "...".
            Assert.Contains("BookMarkList[0]: 晨光集 1/3\n  第一首早晨天还没有亮...\nBookMarkList[1]: 晨光集 2/3\n  第十首醒来醒来的时候...\n"
                + "BookMarkList[2]: 远方的信 1/2\n  第一封亲爱的阿禾：你...\n", phone.Screen());

            // Deleting the middle entry from its context menu makes the later entry move up from
            // index 2 to index 1.
            phone.Menu("BookMarkList", 1, "delete");
            Assert.Contains("BookMarkList[0]: 晨光集 1/3\n  第一首早晨天还没有亮...\nBookMarkList[1]: 远方的信 1/2\n", phone.Screen());
            // GetBookID takes a bookmark index, so after the deletion the remaining bookmarks
            // belong to books 0 and 1.
            Assert.Equal(new[] { 0, 1 }, new[] { App.bookManage.GetBookID(0), App.bookManage.GetBookID(1) });

            // Tapping a bookmark opens its book at the saved page, here page 1 of the second book.
            phone.Tap("BookMarkList", 1);
            Assert.Contains("远方的信\n第1页\n第一封", phone.Screen());
            phone.Click("next");
            phone.Click("bookmark");
            phone.Back();
            // A new bookmark is appended after the existing ones, so it lands at index 2.
            Assert.EndsWith("BookMarkList[1]: 远方的信 1/2\n  第一封亲爱的阿禾：你...\nBookMarkList[2]: 远方的信 2/2\n  因为明天我就能当面对...\n", phone.Screen());
        }

        [Fact]
        public void ClosingSavesTheLibraryAndTheNextLaunchReadsItBack()
        {
            var phone = Phone.LaunchNew();
            Phone.Open(phone, 1);
            phone.Click("bookmark");
            phone.Back();
            phone.Back();
            // Going back from the main page ends the app, which is when the library is saved.
            Assert.True(phone.Closed);

            // Launch clears the manager's in-memory lists, so everything shown afterwards comes
            // from what was saved.
            phone = Phone.Launch();
            Assert.Contains("Contents[0]: 晨光集\nContents[1]: 远方的信\n", phone.Screen());
            // The first book was never opened, so it has no pages yet, while the second keeps the
            // two pages it was cut into.
            Assert.Equal(new[] { 0, 2 }, new[] { App.bookManage.GetBookPageCount(0), App.bookManage.GetBookPageCount(1) });
            phone.Click("bookmarks");
            Assert.Contains("BookMarkList[0]: 远方的信 1/2\n  第一封亲爱的阿禾：你...\n", phone.Screen());
            phone.Tap("BookMarkList", 0);
            Assert.Contains("远方的信\n第1页\n第一封", phone.Screen());
            // The pages were cut and saved before closing, so opening from the bookmark skips the
            // busy step.
            Assert.DoesNotContain("(busy)", phone.Screen());
        }

        [Fact]
        public void SwitchingAwaySavesTheLibraryAndAReactivationAfterTheAppWasEndedReadsItBack()
        {
            var phone = Phone.LaunchNew();
            Phone.Open(phone, 1);
            phone.Click("bookmark");
            phone.Deactivate();

            // Reactivating after the app was ended, then closing and launching fresh, shows that
            // the save on Deactivate alone is enough to keep the bookmark.
            phone = Phone.Launch(reactivated: true);
            phone.Close();
            phone = Phone.Launch();
            phone.Click("bookmarks");
            Assert.Contains("BookMarkList[0]: 远方的信 1/2\n  第一封亲爱的阿禾：你...\n", phone.Screen());
        }

        [Fact]
        public void SavedValuesHoldingAQuoteAndASpaceReadBackUnchanged()
        {
            Phone.LaunchNew();
            var saved = new BookManange("library");
            // The quotes and spaces here show whether the saved format splits or escapes its
            // values correctly.
            saved.AddBook("他说\" 好", "\" 林晓", 3);
            saved.AddBookMark(0, 2, "\"走吧\" 她说");
            saved.WriteConfiguration();

            var read = new BookManange("library");
            read.ReadConfiguration();
            Assert.Equal(("他说\" 好", "\" 林晓", 3), (read.GetBookName(0), read.GetBookAuthor(0), read.GetBookPageCount(0)));
            Assert.Equal((0, 2, "\"走吧\" 她说"), (read.GetBookID(0), read.GetPageID(0), read.GetBookMarkContent(0)));
        }
    }
}
