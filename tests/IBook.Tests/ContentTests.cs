/*
 * Checks how a book is cut into page files in isolated storage on its first opening and how the
 * reader pages through them. Page reads a saved page of the first book, and AssertShows compares
 * the screen with that text under the expected title. The last test checks that MethodCall
 * delivers each background result, or the exception thrown, to its own callback.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using WindowsPhone;
using Xunit;

namespace IBook.Tests
{
    public class ContentTests
    {
        static string Page(int n)
        {
            using (var reader = new StreamReader(IsolatedStorageFile.GetUserStoreForApplication().OpenFile("library/晨光集/晨光集_" + n + ".txt", FileMode.Open)))
                return reader.ReadToEnd();
        }

        static void AssertShows(PhoneHost phone, int n, string title = null)
        {
            // On screen, each continued line of a page is indented by two spaces, so the page's
            // line breaks become "\n  " before the comparison.
            Assert.Contains("\n" + (title ?? "第" + n + "页") + "\n" + Page(n).Replace("\n", "\n  "), phone.Screen());
        }

        [Fact]
        public void FirstOpeningCutsTheBookIntoPagesOfSixtyLinesAndShowsPageOne()
        {
            var phone = Phone.LaunchNew();
            phone.Tap("Contents", 0);
            // The first opening shows a busy message while the pages are cut in the background;
            // Wait lets that work finish.
            Assert.Contains("(busy)\n首次阅读，初始化中...", phone.Screen());
            phone.Wait();

            string book = new StreamReader(typeof(App).Assembly.GetManifestResourceStream("books/晨光集.txt")).ReadToEnd().Replace("\r", "");
            Assert.Equal(3, App.bookManage.GetBookPageCount(0));
            Assert.False(IsolatedStorageFile.GetUserStoreForApplication().FileExists("library/晨光集/晨光集_4.txt"));
            // Concatenating the pages gives back the whole book, so cutting drops no text, not
            // even the line breaks between pages.
            Assert.Equal(book, Page(1) + Page(2) + Page(3));
            // Page 1 holds 60 one-line paragraphs; page 2, 60 lines with paragraphs wrapped at 22 characters.
            Assert.Equal(string.Join("\n", book.Split('\n').Take(60)), Page(1));
            // Page 1 is 60 lines joined without a final newline, so the break that ends a page is
            // carried at the start of the next page.
            Assert.StartsWith("\n一缕光落在桌上", Page(3));
            AssertShows(phone, 1);
            Assert.DoesNotContain("(busy)", phone.Screen());

            phone.Back();
            phone.Tap("Contents", 0);
            // The pages already exist, so a second opening shows page 1 at once without the busy
            // step.
            Assert.DoesNotContain("(busy)", phone.Screen());
            AssertShows(phone, 1);
        }

        [Fact]
        public void NextPreviousAndFlickTurnPagesAndStopAtBothEnds()
        {
            var phone = Phone.LaunchNew();
            Phone.Open(phone, 0);

            // Previous on page 1 stays on page 1.
            phone.Click("previous");
            AssertShows(phone, 1);
            phone.Click("next");
            AssertShows(phone, 2);
            // Turning onto the last page shows the end of the book.
            phone.Flick(true);
            AssertShows(phone, 3, "全书完");
            phone.Click("next");
            // Next on the last page stays there.
            AssertShows(phone, 3, "全书完");
            phone.Flick(false);
            AssertShows(phone, 2);
            phone.Back();
            Assert.StartsWith("== MainPage ==", phone.Screen());
        }

        [Fact]
        public void ABookThatFitsOnItsFirstPageIsCutOnceAndCanBeLeft()
        {
            var phone = Phone.LaunchNew();
            // The book list itself is a short text of four lines.
            App.bookManage.listBook[0].bookName = "Detail";
            Phone.Open(phone, 0);
            // A text that fits on one page gives a count of 1, and going back still returns to the
            // main page.
            Assert.Equal(1, App.bookManage.GetBookPageCount(0));
            phone.Back();
            Assert.StartsWith("== MainPage ==", phone.Screen());
        }

        [Fact]
        public void EachBackgroundCallGetsItsOwnResultEvenWhenItsWorkThrows()
        {
            var phone = Phone.LaunchNew();
            object first = null, second = null;
            MethodCall.Invoke(() => 1, result => first = result);
            MethodCall.Invoke(() => { throw new IOException(); }, result => second = result);
            phone.Wait();
            // One Wait for each queued call; the thrown IOException arrives as the second
            // callback's result instead of escaping.
            phone.Wait();
            Assert.Equal(1, first);
            Assert.IsType<IOException>(second);
        }
    }
}
