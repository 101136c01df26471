/*
 * Checks the jump page. There a book is picked, a page number is typed, and Go opens that page,
 * keeping numbers within the book. The Go helper runs that sequence for the first book.
 */
using WindowsPhone;
using Xunit;

namespace IBook.Tests
{
    public class FastSwitchTests
    {
        static void Go(PhoneHost phone, string page)
        {
            phone.Click("jump");
            phone.Type("PageID", page);
            phone.Click("go");
        }

        [Fact]
        public void GoOpensTheTypedPageKeptWithinTheBook()
        {
            var phone = Phone.LaunchNew();
            Go(phone, "1");
            // With no book opened yet there are no pages, so Go stays on the jump page.
            Assert.StartsWith("== FastSwitch ==", phone.Screen());
            phone.Back();
            // Opening each book once cuts it into pages, which gives the page totals shown on the
            // jump page.
            for (int book = 0; book < 2; book++)
            {
                Phone.Open(phone, book);
                phone.Back();
            }

            phone.Click("jump");
            // The selected book is marked with "*", the page box starts empty, and "/3页" gives the
            // first book's page total.
            Assert.Contains("listPicker1[0]: * 晨光集\nlistPicker1[1]: 远方的信\nPageID: []\n/3页\n", phone.Screen());
            phone.Tap("listPicker1", 1);
            Assert.Contains("/2页\n", phone.Screen());
            phone.Type("PageID", "999");
            phone.Click("go");
            // 999 is past the second book's 2 pages, so Go opens its last page.
            Assert.Contains("远方的信\n第2页\n", phone.Screen());

            Go(phone, "2");
            Assert.Contains("晨光集\n第2页\n", phone.Screen());
            Go(phone, "0");
            Assert.Contains("晨光集\n第1页\n", phone.Screen());
            Go(phone, "abc");
            // Both 0 and text that is not a number end on page 1.
            Assert.Contains("晨光集\n第1页\n第一首", phone.Screen());
        }
    }
}
