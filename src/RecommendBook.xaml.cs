/*
 * Fetches a book feed over HTTP when the page loads and shows its entries in RecommendBookList.
 * The Loaded handler starts an asynchronous read. Its completion handler runs later: it shows the
 * download error and stops, or it parses the Atom response and binds a sequence of DoubanBook
 * items. Each item carries an entry's title, its first author name and the href of its third link
 * element.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.IO;

namespace IBook
{
    public partial class RecommendBook : PhoneApplicationPage
    {
        public ObservableCollection<DoubanBook> DoubanBook = new ObservableCollection<DoubanBook>();

        
        public RecommendBook()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            WebClient wc = new WebClient();
            // The result arrives only through this event, so the handler is attached before
            // OpenReadAsync is called.
            wc.OpenReadCompleted +=new OpenReadCompletedEventHandler(wcDownloadBook_OpenReadCompleted);
            wc.OpenReadAsync(new Uri("http://api.douban.com/book/subjects?tag=youth&start-index=1&max-results=10")); 
        }

        private void wcDownloadBook_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                return;
            }
            using (StreamReader sr = new StreamReader(e.Result))
            {
                XDocument xdoc = XDocument.Load(e.Result);
                XNamespace ns = "http://www.w3.org/2005/Atom";
                // Select is deferred, so entries are read only when the list enumerates the
                // sequence. An entry without a title or author name, or with fewer than three link
                // elements, throws at that point rather than here.
                var list = xdoc.Root.Elements(ns + "entry").Select(query =>
                    new DoubanBook()
                    {
                        BookTile = query.Element(ns + "title").Value,
                        BookAuthor = query.Element(ns + "author").Element(ns + "name").Value,
                        BookPicture = query.Elements(ns + "link").ElementAt(2).Attribute("href").Value,
                    });
                RecommendBookList.ItemsSource = list;
                int nums = RecommendBookList.Items.Count();
            }
        }

        private void wcDownloadBook_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            using (StreamReader sr = new StreamReader(e.Result))
            {
                XDocument xdoc = XDocument.Load(e.Result);
            }
        }
    }

    public class DoubanBook
    {
        public DoubanBook()
        { }
        public string BookTile { get; set; }
        public string BookAuthor { get; set; }
        public string BookPicture { get; set; }
        public Image BookImage;
    }
}
