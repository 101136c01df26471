/*
 * Lets the reader jump to a page of any book. The picker lists book names by index, and that index
 * is the book ID on App.bookManage. The Ye label shows the chosen book's page count. Confirm
 * stores the book and a page within range, then opens the Content page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Microsoft.Phone.Controls;

namespace IBook
{
    public partial class FastSwitch : PhoneApplicationPage
    {
        public FastSwitch()
        {
            InitializeComponent();

            Canvas.SetZIndex(listPicker1, 20);

            if (listPicker1.Items.Count() <= 0)
            {
                for (int i = 0; i < App.bookManage.GetBookCount(); i++)
                {
                    listPicker1.Items.Add(App.bookManage.GetBookName(i));
                }
            }

            SetPageNum();
        }

        private void listPicker1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPageNum();
        }

        private void SetPageNum()
        {
            int curBookTotalNum = App.bookManage.GetBookPageCount(listPicker1.SelectedIndex);
            this.Ye.Text = "/" + curBookTotalNum.ToString() + "页";
        }

        private void Confirm_Click(object sender, EventArgs e)
        {
            int curBookID = listPicker1.SelectedIndex;
            int totalPageNum = App.bookManage.GetBookPageCount(curBookID);
            // A count below 1 means the book has not been split into pages, so Confirm does
            // nothing.
            if (totalPageNum > 0)
            {
                int curPageID;
                // Text that isn't a number means page 1, and numbers are clamped to the book's
                // range; e.g. with 120 pages, 0 becomes 1 and 500 becomes 120.
                if (!int.TryParse(PageID.Text, out curPageID))
                {
                    curPageID = 1;
                }
                if (curPageID < 1)
                {
                    curPageID = 1;
                }
                else if (curPageID > totalPageNum)
                {
                    curPageID = totalPageNum;
                }

                App.bookManage.currentBookID = curBookID;
                App.bookManage.currentPageID = curPageID;

                NavigationService.Navigate(new Uri("/Content.xaml?id=0", UriKind.Relative));
            }
        }
    }
}
