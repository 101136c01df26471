/*
 * Shows the bookmarks held by App.bookManage as text entries in a list, lets the user delete one
 * through its context menu, and opens the reading page at a tapped bookmark. Each list position is
 * used directly as a bookmark index in bookManage, so the list and the stored bookmarks must stay
 * in the same order. Loading, deleting and tapping all rely on that match.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls.Primitives;
using System.Collections.ObjectModel;

namespace IBook
{
    //   定义一个列表用于保存收藏列表项
    public class BookMarkItem
    {
        /// <summary>
        /// Full display text of one bookmark; ToString returns it so the item shows as this text
        /// when displayed by its string form.
        /// </summary>
        public string content { get; set; }
        public BookMarkItem(string str)
        {
            this.content = str;
        }
        public override string ToString()
        {
            return content;
        }
    }
    public partial class BookMark : PhoneApplicationPage
    {
         /// <summary>
         /// Backing collection for BookMarkList; entry i describes bookmark i in App.bookManage.
         /// </summary>
         public ObservableCollection<BookMarkItem> MyBookMark = new ObservableCollection<BookMarkItem>();
        public BookMark()
        {
            InitializeComponent();
            BookMarkList.ItemsSource = MyBookMark;
            this.Loaded += new RoutedEventHandler(BookMark_Loaded);

        }
        private void BookMark_Loaded(Object sender, RoutedEventArgs e)
        {
            
            // Starting from the entries already shown means a repeated Loaded event, such as on
            // returning to this page, appends only bookmarks added since, instead of duplicating
            // the list.
            int ListSize = App.bookManage.GetBookMarkCount();
            int Cur = MyBookMark.Count();
            while (Cur < ListSize)
            {
                
                int BookID = App.bookManage.GetBookID(Cur);
                string BookName = App.bookManage.GetBookName(BookID);
                // For page 12 of a 300-page book this gives "12/300".
                string Page = App.bookManage.GetPageID(Cur).ToString() + "/" + App.bookManage.GetBookPageCount(BookID);
                string Content = App.bookManage.GetBookMarkContent(Cur)+"...";
                // Book name and page on the first line, then after a carriage return the saved
                // text snippet followed by "...".
                string totalStr = BookName + " " + Page + "\r" + Content;
                MyBookMark.Add(new BookMarkItem(totalStr));

                Cur++;
            }

        }

        // 在 ListBox 中实现“删除”上下文菜单处理程序。

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the bookmark entry it was opened on; mapping it to
            // its container and then to an index gives its list position.
            ListBoxItem MyListBoxItem =
                
            (BookMarkList.ItemContainerGenerator.ContainerFromItem(((sender as MenuItem).DataContext))) as ListBoxItem;
            int ListBoxItemIndex =
                this.BookMarkList.ItemContainerGenerator.IndexFromContainer(MyListBoxItem);


            // Removing the same index from both the view and bookManage keeps the two sequences
            // aligned.
            MyBookMark.RemoveAt(ListBoxItemIndex);
            App.bookManage.RemoveBookMark(ListBoxItemIndex);
        }
        private void BookMarkList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which the check below rejects.
            int t = this.BookMarkList.SelectedIndex;
            if (t >= 0 && App.bookManage.GetBookMarkCount()>0)
            {

                //笔记：Content.xaml.cs中currentBookID和currentPageID代表当前阅读的书籍和页面ID，根据书签列表中的位置转化而来应用即可
                App.bookManage.currentBookID = App.bookManage.GetBookID(t);
                App.bookManage.currentPageID = App.bookManage.GetPageID(t);
                // The reading page picks up the book and page just set on bookManage; the query id
                // is always "0" here.
                NavigationService.Navigate(new Uri("/Content.xaml?id=" + "0", UriKind.Relative));



            }
            
        }

        private void BookMarkList_MouseLeftButtonDown(object sender, System.Windows.Input.GestureEventArgs e)
        {
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }
    // 自定义控件ScrollableTextBlock
    public class ScrollableTextBlock : Control
    {
        public ScrollableTextBlock()
        {
        }
    }
}
