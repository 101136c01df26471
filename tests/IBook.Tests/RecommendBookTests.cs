/*
 * Checks the recommendation list downloaded from Douban. A local server is reached through the
 * default proxy and feeds the list, and an unreachable proxy makes the download fail so that its
 * message is shown.
 */
using System.Net;
using Douban;
using Xunit;

namespace IBook.Tests
{
    public class RecommendBookTests
    {
        [Fact]
        public void RecommendListsTheFirstTenYouthBooksOfTheCatalogue()
        {
            // Each web request goes through the proxy at the local server's address, so the
            // catalogue comes from that server.
            WebRequest.DefaultWebProxy = new WebProxy(DoubanServer.Start());
            var phone = Phone.LaunchNew();
            phone.Click("recommend");
            phone.Wait();

            string screen = phone.Screen();
            // Each row shows the title, author and image link joined with " | ".
            Assert.Contains("RecommendBookList[0]: 十七岁的夏天 | 周小满 | http://api.douban.com/pic/1001.jpg\nRecommendBookList[1]: 操场边的梧桐 | ", screen);
            Assert.Contains("RecommendBookList[9]: 天台上的星星 | 路遥遥 | http://api.douban.com/pic/1012.jpg\n", screen);
            // Only the first ten matching books are listed, and a catalogue book outside that
            // selection never appears.
            Assert.DoesNotContain("RecommendBookList[10]", screen);
            Assert.DoesNotContain("城市地图", screen);
        }

        [Fact]
        public void AFailedDownloadIsShownAndListsNothing()
        {
            // Nothing listens on this port.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            var phone = Phone.LaunchNew();
            phone.Click("recommend");
            phone.Wait();

            string screen = phone.Screen();
            // The failure is reported in a message, and the list stays empty.
            Assert.Contains("message: ", screen);
            Assert.DoesNotContain("RecommendBookList[0]", screen);
        }
    }
}
