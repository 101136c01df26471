/*
 * Home page that lists the available books and routes to the other pages. On first load it reads
 * the bundled Detail.txt as pairs of name and author lines, registers each with App.bookManage,
 * then fills the Contents list with the names. Tapping a name opens the reading page at page 1 of
 * that book, using the list position as the book ID. saveBookIntoUserStore copies each book's
 * bundled text into isolated storage under library/<name>/<name>.txt.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;

namespace IBook
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 构造函数
        public MainPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        private void MainPage_Loaded(Object sender, RoutedEventArgs e)
        {
            // Books live on App.bookManage, so returning to this page does not register them
            // again.
            if (App.bookManage.GetBookCount() == 0)  // 说明书内容尚未初始化
                InitializeBookList();
            // 笔记：加载书名时如果listbox的item非空，加载书名会出现两份书名列表的bug，故尝试解决之
            if (Contents.Items.Count() <= 0)
            {
                Contents.Items.Clear();
                // Names are added in book ID order, so list index i is book ID i, which
                // Contents_Tap depends on.
                for (int i = 0; i < App.bookManage.GetBookCount(); i++)
                    Contents.Items.Add(App.bookManage.GetBookName(i));
            }

        }
        // 当用户使用 MainPage 时执行。

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        void saveBookIntoUserStore()
        {
            IsolatedStorageFile myIsolatedStorageFile =
                        IsolatedStorageFile.GetUserStoreForApplication();
            myIsolatedStorageFile.CreateDirectory("library");
            for (int i = 0; i < App.bookManage.GetBookCount(); i++)
            {
                string BookName = App.bookManage.GetBookName(i);
                myIsolatedStorageFile.CreateDirectory("library/" + BookName);

                // Each book's text is bundled as books/<name>.txt, named after the book.
                Stream ips = App.GetResourceStream(new Uri("/IBook;component/books/" + BookName + ".txt",UriKind.Relative)).Stream;
                using (FileStream mystream = myIsolatedStorageFile.OpenFile("library/" + BookName + "/" + BookName + ".txt",
                         FileMode.Create))
                {
                    // The buffer is sized to the whole resource so the file is copied in one read
                    // and one write.
                    byte[] bytes = new byte[ips.Length];	// 预先开辟的字节，要和要读入的大小一致
                    ips.Read(bytes, 0, bytes.Length);		// 从输入流读取字节到预开辟的字节中
                    mystream.Write(bytes, 0, bytes.Length);		// 从预开辟的字节写入到输出流
                }
            }

        }
        // 载入详细目录
        int InitializeBookList()
        {
            Stream ips = App.GetResourceStream(new Uri("/IBook;component/books/Detail.txt",UriKind.Relative)).Stream;

            // An empty resource registers no books and returns 0.
            if (ips.Length <= 0)
                return 0;

            StreamReader sr = new StreamReader(ips);
            //笔记：ReadLine() 该方法会自动略过换行符
            while (!sr.EndOfStream)
            {
                // Lines come in pairs, name then author; an odd final line leaves the author null,
                // since ReadLine returns null at end of stream.
                string BookName = sr.ReadLine();
                string BookAuthor = sr.ReadLine();

                App.bookManage.AddBook(BookName, BookAuthor, 0);
            }
            sr.Close();
            
            // Returns the number of books now registered.
            return App.bookManage.GetBookCount();
        }

        private void Contents_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            int t = this.Contents.SelectedIndex;
            // Rejects -1, the index reported when no item is selected.
            if (t >= 0 && t < this.Contents.Items.Count())
            {
                App.bookManage.currentBookID = t;
                // A book opened from this list always starts at page 1.
                App.bookManage.currentPageID = 1;
                NavigationService.Navigate(new Uri("/Content.xaml?id=" + "0", UriKind.Relative));
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void BookMark_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/BookMark.xaml", UriKind.Relative));
        }

        private void Settings_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Setting.xaml",UriKind.Relative));
        }
        // 创造者信息
        private void about_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/About.xaml?", UriKind.Relative));
        }

        private void FastSwitch_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/FastSwitch.xaml", UriKind.Relative));
        }

        private void RecommendBook_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/RecommendBook.xaml", UriKind.Relative));
        }
    }
}
