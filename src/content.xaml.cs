/*
 * Shows one page of a book and, the first time a book is read, splits the whole book into page
 * files. SaveFirstPage reads the book from the app package, cuts it at '\r' into paragraphs and
 * writes page 1. SavePageButFirst carries on from the same sectionID and stringID cursor, writing
 * later pages to library/<name>/<name>_<n>.txt in isolated storage, then records the last page
 * number as the count. ReadPage loads one page file into BookPage. The buttons and flicks move
 * currentPageID on App.bookManage and then read the new page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Input;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Phone.Info;

namespace IBook
{
    public partial class Content : PhoneApplicationPage
    {
        /// <summary>
        /// Line limit for page 1 only, read once when the page object is created; SavePageButFirst
        /// uses bookManage.LineCount for the later pages.
        /// </summary>
        int pageLineCount = App.bookManage.pageLineCount;

        public Content()
        {
            InitializeComponent();
            // Content_Loaded either starts the split or shows the current page; OnNavigatedTo
            // separately reads the page when the book's folder already exists.
            this.Loaded += new RoutedEventHandler(Content_Loaded);
        }


        /// <summary>
        /// Number of the last page file the splitter wrote: SaveFirstPage sets it to 1, and
        /// SavePageButFirst increments it before naming each new file, so its pages start at 2.
        /// </summary>
        private int pageIndex;
        /// <summary>
        /// Book text cut at each '\r'; it stays null when SaveFirstPage returns early, which makes
        /// SavePageButFirst return at once.
        /// </summary>
        private string[] strArray;
        /// <summary>
        /// Position inside strArray[sectionID] where splitting goes on; SaveFirstPage leaves it
        /// where page 1 ended.
        /// </summary>
        private int stringID;
        private int SectionID { get; set; }

        /// <summary>
        /// Index of the paragraph being split, shared by both save methods; a value equal to
        /// strArray's length means the whole book has been used.
        /// </summary>
        private int sectionID;


        /// <summary>
        /// Leaving while the count is still 0 would stop the first-time split partway through.
        /// </summary>
        void Content_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (App.bookManage.GetBookPageCount(App.bookManage.currentBookID) < 1)
            {
                // 取消后退键操作
                System.Windows.MessageBox.Show("尚未完成初始化，请勿退出");
                // Cancelling keeps this page open until SavePageButFirst records a count of at
                // least 1.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A page count of 0 means the book has not been split yet. The local pageIndex
        /// hides the field that the splitter uses as its page counter.
        /// </summary>
        void Content_Loaded(object sender, RoutedEventArgs e)
        {
            int pageIndex = App.bookManage.currentPageID;
            int curPageTotalNum = App.bookManage.GetBookPageCount(App.bookManage.currentBookID);
            if (curPageTotalNum < 1)
            {
                // The progress bar stays visible until SaveBook's completion delegate collapses
                // it.
                progressBar1.Visibility = Visibility.Visible;
                this.BookPage.Text = "首次阅读，初始化中...";
                SaveBook();
            }
            else
            {
                ShowContent(App.bookManage.currentBookID, pageIndex);
            }
        }

        private void SaveBook()
        {
            // The first delegate runs both split steps and returns 0, which the second delegate
            // does not read; the second one shows the current page and hides the progress bar
            // after the split.
            MethodCall.Invoke(() =>
            {
                OnTimerTick(null, null);
                return 0;
            }, obj =>
            {
                ShowContent(App.bookManage.currentBookID, App.bookManage.currentPageID);
                progressBar1.Visibility = Visibility.Collapsed;
                progressBar1.IsEnabled = false;
            });
        }

        private void ShowContent(int curBookID, int curPageID)
        {
            this.ApplicationTitle.Text = App.bookManage.GetBookName(curBookID);
            // The title wraps the number in 第…页, e.g. 第12页 for page 12.
            this.PageTitle.Text = "第" + curPageID.ToString() + "页";

            ReadPage(curPageID);
        }

        /// <summary>
        /// SaveFirstPage must run first: it fills strArray and sets the cursor and pageIndex that
        /// SavePageButFirst continues from.
        /// </summary>
        void OnTimerTick(object sender, EventArgs args)
        {
            SaveFirstPage();
            SavePageButFirst();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            int pageIndex = App.bookManage.currentPageID;
            // A book's pages live in library/<book name>; without that folder there is nothing to
            // read yet, and Content_Loaded splits the book.
            string strPath = "library/" + App.bookManage.GetBookName(App.bookManage.currentBookID);
            this.ApplicationTitle.Text = App.bookManage.GetBookName(App.bookManage.currentBookID);
            this.PageTitle.Text = "第" + pageIndex.ToString() + "页";
            
            if (IsolatedStorageFile.GetUserStoreForApplication().DirectoryExists(strPath))
            {
                ReadPage(pageIndex);
            }

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        private void LastPage_Click(object sender, EventArgs e)
        {
            // Page 1 is the lowest page, so the button does nothing there.
            if (App.bookManage.currentPageID > 1)
            {
                PageScroll.ScrollToVerticalOffset(0);

                App.bookManage.currentPageID--;

                PageTitle.Text = "第" + App.bookManage.currentPageID.ToString() + "页";
            
                ReadPage(App.bookManage.currentPageID);
            }
        }

        private void Skip_Click(object sender, EventArgs e)
        {
            // Opens the page picker, which sets the book and page on App.bookManage and then
            // navigates to a new Content page.
            NavigationService.Navigate(new Uri("/FastSwitch.xaml?", UriKind.Relative));
        }

        private void BookMark_Click(object sender, EventArgs e)
        {
            // Both branches build the bookmark the same way; this one runs when a BookMark entry
            // already exists in App.settings.
            if (App.settings.Contains("BookMark"))
            {
                CBookMark bookMarkTemp = new CBookMark();
                bookMarkTemp.bookID = App.bookManage.currentBookID;
                bookMarkTemp.pageID = App.bookManage.currentPageID;
                int nSentence = 0;
                int index = 0;
                while (nSentence < 10 && index < BookPage.Text.Length)
                {
                    string strTemp = BookPage.Text.Substring(index, 1);
                    if (strTemp != null && strTemp.CompareTo("\n") != 0 && strTemp.CompareTo("　") != 0 && strTemp.Length > 0)
                    {
                        bookMarkTemp.firstSentence += strTemp;
                        nSentence = bookMarkTemp.firstSentence.Length;
                    }
                    if (strTemp.CompareTo("\r") == 0)
                    {
                        if(bookMarkTemp.firstSentence.Length >0)
                        {
                            break;
                        }
                    }
                    index++;
                }
                App.bookManage.AddBookMark(bookMarkTemp);
            }
            else//第一次收藏
            {
                // Runs when App.settings has no BookMark entry yet; the steps match the branch
                // above.
                CBookMark bookMarkTemp = new CBookMark();
                bookMarkTemp.bookID = App.bookManage.currentBookID;
                bookMarkTemp.pageID = App.bookManage.currentPageID;
                int nSentence = 0;
                int index = 0;
                while (nSentence < 10 && index < BookPage.Text.Length)
                {
                    string strTemp = BookPage.Text.Substring(index, 1);
                    if (strTemp != null && strTemp.CompareTo("\n") != 0 && strTemp.CompareTo("　") != 0 && strTemp.Length > 0)
                    {
                        bookMarkTemp.firstSentence += strTemp;
                        nSentence = bookMarkTemp.firstSentence.Length;
                    }
                    if (strTemp.CompareTo("\r") == 0)
                    {
                        if(bookMarkTemp.firstSentence.Length >0)
                        {
                            break;
                        }
                    }
                    index++;
                }
                
                App.bookManage.AddBookMark(bookMarkTemp);
            }
        }      

        private void NextPage_Click(object sender, EventArgs e)
        {
            int pageIndex = App.bookManage.currentPageID;
            int totalPageNum = App.bookManage.GetBookPageCount(App.bookManage.currentBookID);
            // Moves forward only while below the page count; e.g. with 30 pages, going from 29 to
            // 30 shows the end-of-book title 全书完 instead of 第30页.
            if (pageIndex < totalPageNum)
            {
                PageScroll.ScrollToVerticalOffset(0);

                App.bookManage.currentPageID++;
                if (App.bookManage.currentPageID == totalPageNum)
                {
                    PageTitle.Text = "全书完";
                }
                else
                {
                    PageTitle.Text = "第" + App.bookManage.currentPageID.ToString() + "页";
                }

                ReadPage(App.bookManage.currentPageID);
            }
        }

        /// <summary>
        /// Page files are named &lt;book&gt;_&lt;n&gt;.txt inside library/&lt;book&gt;; when the
        /// file is missing, the title becomes 全书完 and the shown text is left unchanged.
        /// </summary>
        private void ReadPage(int pageIndex)
        {
            string strBookName = App.bookManage.GetBookName(App.bookManage.currentBookID);
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (!isoStore.FileExists("library/" + strBookName + "/" + strBookName + "_" + pageIndex.ToString() + ".txt"))
            {
                this.PageTitle.Text = "全书完";
                return;
            }
            var stream = isoStore.OpenFile("library/" + strBookName + "/" + strBookName + "_" + pageIndex.ToString() + ".txt", FileMode.Open);
            StreamReader sr = new StreamReader(stream);
            string text = sr.ReadToEnd();

            sr.Close();
            this.BookPage.Text = null;
            this.BookPage.Text = text;
        }


        /// <summary>
        /// Continues the split from where SaveFirstPage stopped, writes every remaining page, then
        /// records the count.
        /// </summary>
        private void SavePageButFirst()
        {
            // Null when SaveFirstPage returned early because page 1 already exists, so there is
            // nothing to continue.
            if (strArray == null)
            {
                return;
            }
            // The first page used up the whole book, so reset the cursor, count one page and
            // return without writing more.
            if (!string.IsNullOrEmpty(strArray[0]) && sectionID >= strArray.Count())
            {
                this.sectionID = 0;
                this.stringID = 0;
                App.bookManage.SetBookPageCount(App.bookManage.currentBookID, 1);
                return;
            }

            string strBookName = App.bookManage.GetBookName(App.bookManage.currentBookID);
            int linesPerPage = App.bookManage.LineCount;
            string temp = null;
            int lineCount = 0;
            string str = null;

            // curString is the paragraph in progress. start_index marks the first character of the
            // line not yet added to str, str builds the page, and temp measures the current line.
            var curString = strArray[sectionID];
            int start_index = stringID;

            while (sectionID < strArray.Count())
            {
                // The paragraph ends here, and the rest from start_index through stringID is added
                // as its last line; e.g. with start_index 0 and stringID 2 in "abc", all 3
                // characters are added.
                if (stringID >= curString.Length - 1) //段落结束
                {
                    str += curString.Substring(start_index, stringID - start_index + 1);

                    ++lineCount;
                    // A full page goes to the next numbered file; FileMode.Create overwrites any
                    // earlier file with that number.
                    if (lineCount >= linesPerPage)//保存页面
                    {
                        pageIndex++;
                        using (FileStream stream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("library/" + strBookName + "/" + strBookName + "_" + pageIndex.ToString() + ".txt", FileMode.Create))
                        {
                            StreamWriter writer = new StreamWriter(stream);
                            writer.Write(str);
                            writer.Close();
                            str = null;
                        }
                        lineCount = 0;
                    }
                    temp = null;
                    stringID = 0;
                    start_index = 0;
                    ++sectionID;

                    #region 如果最后一章
                    // After the last paragraph, whatever is left in str becomes the final page.
                    // When the previous line had just filled a page, str is null and this file is
                    // written empty.
                    if (sectionID >= strArray.Count())
                    {
                        pageIndex++;
                        using (FileStream stream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("library/" + strBookName + "/" + strBookName + "_" + pageIndex.ToString() + ".txt", FileMode.Create))
                        {
                            StreamWriter writer = new StreamWriter(stream);
                            writer.Write(str);
                            writer.Close();
                            str = null;
                        }
                        break;
                    }
                    #endregion

                    curString = strArray[sectionID];
                }
                else
                {
                    // A character is added while temp.Length * FontWidth (20) <= 432. 21 characters
                    // give 420 and take one more, while 22 give 440 and end the line, so a wrapped
                    // line holds 22 characters.
                    if (temp == null || temp.Length * App.bookManage.FontWidth <= 432) //未到换行末尾
                    {
                        // Adds the character to the width count and moves on without adding it to
                        // str yet.
                        temp += curString[stringID].ToString();
                        stringID++;
                    }
                    else
                    {
                        // The line wraps before the character at stringID, which starts the next
                        // line; with 22 characters measured from start_index 0, stringID is 22 and
                        // characters 0 to 21 are added.
                        str += curString.Substring(start_index, stringID - start_index);
                        ++lineCount;
                        if (lineCount >= linesPerPage)//保存页面
                        {
                            pageIndex++;
                            using (FileStream stream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("library/" + strBookName + "/" + strBookName + "_" + pageIndex.ToString() + ".txt", FileMode.Create))
                            {
                                StreamWriter writer = new StreamWriter(stream);
                                writer.Write(str);
                                writer.Close();
                                str = null;
                            }
                            lineCount = 0;
                        }
                        temp = null;
                        start_index = stringID;
                    }
                }
                continue;
            }

            // The last page number becomes the page count, which Content_Loaded and
            // Content_BackKeyPress check against 1.
            App.bookManage.SetBookPageCount(App.bookManage.currentBookID, pageIndex);
        }

        /// <summary>
        /// Reads the book and writes page 1, leaving sectionID and stringID at the first character
        /// not on page 1 for SavePageButFirst.
        /// </summary>
        private void SaveFirstPage()
        {
            string strBookName = App.bookManage.GetBookName(App.bookManage.currentBookID);
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            int totalPageNum = App.bookManage.GetBookPageCount(App.bookManage.currentBookID);
            // Page 1 is reused only when the count is above 1; a count of exactly 1 or below 1
            // rebuilds page 1 and the rest of the book.
            if (totalPageNum > 1)
            {
                if (isoStore.FileExists("library/" + strBookName + "/" + strBookName + "_1.txt"))
                {
                    return;
                }
            }
            
            // Creates library/<book name>, which OnNavigatedTo checks before reading a page.
            IsolatedStorageFile.GetUserStoreForApplication().CreateDirectory("library/" + strBookName); //为当前书籍创建目录
            // The book's text ships in the app package as books/<book name>.txt.
            StreamResourceInfo info = Application.GetResourceStream(new Uri("/IBook;component/books/" + strBookName + ".txt", UriKind.Relative));
            Stream stream = info.Stream;
            StreamReader sr = new StreamReader(stream);
            string text = sr.ReadToEnd();
            // If the text ends lines with "\r\n", each paragraph after the first still begins with
            // '\n'.
            strArray = text.Split('\r');//将整书导入内存
            sr.Close();
            this.sectionID = 0;
            this.stringID = 0;


            int start_index = 0;//开始截取位置
            int lineCount = 0;//每页行数
            var curString = strArray[this.sectionID];
            string temp = null;
            string str = null;
            string str_save = null;//每行内容

            //生成第一页
            while (lineCount < pageLineCount)
            {
                // Here the character at stringID is counted in str_save before the checks, so a
                // line wraps one character sooner than in SavePageButFirst. With a FontWidth of
                // 20, the 22nd character makes 440 > 432, so the line ends after 21 characters and
                // stringID stays on the 22nd to start the next line.
                var tempChar = curString[stringID];
                temp = tempChar.ToString();
                str_save += temp;
                if (stringID >= curString.Length - 1)//段落结束
                {
                    str += curString.Substring(start_index, stringID - start_index + 1);
                    ++lineCount;
                    str_save = null;
                    start_index = 0;
                    stringID = 0;
                    // Moves to the next paragraph; once sectionID equals strArray's length the
                    // book is used up, which SavePageButFirst detects.
                    this.sectionID++;
                    if (sectionID >= strArray.Count())//章节结束
                    {
                        break;
                    }
                    curString = strArray[sectionID];
                    tempChar = curString[stringID];
                    temp = tempChar.ToString();
                }
                else
                {
                    if (str_save.Length * App.bookManage.FontWidth <= 432) //未到换行末尾
                    {
                        stringID++;
                    }
                    else
                    {
                        str += curString.Substring(start_index, stringID - start_index);
                        ++lineCount;
                        str_save = null;
                        start_index = stringID;
                    }
                }
                continue;
            }

            // Marks page 1 as written, so SavePageButFirst names its first file _2.
            pageIndex = 1;
            using (FileStream fileStream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("library/" + strBookName + "/" + strBookName + "_1.txt", FileMode.Create))
            {
                StreamWriter writer = new StreamWriter(fileStream);
                writer.Write(str);
                writer.Close();
            }
        }

        void DoubleTapped(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
        }

        void Tapped(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
        }

        void Held(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {

        }

        void DragStart(object sender, DragStartedGestureEventArgs e)
        {

        }

        void DragDelta(object sender, DragDeltaGestureEventArgs e)
        {

        }

        void DragEnd(object sender, DragCompletedGestureEventArgs e)
        {

        }

        void Flicked(object sender, FlickGestureEventArgs e)
        {
            // A horizontal flick with positive velocity goes to the next page, and any other
            // horizontal flick goes to the previous one; vertical flicks change nothing.
            if (e.Direction.ToString().CompareTo("Horizontal") == 0)
            {
                if (e.HorizontalVelocity > 0)
                {
                    NextPage_Click(null, null);
                }
                else
                {
                    LastPage_Click(null, null);
                }
            }
        }

        #region 手势缩放
        void PinchStart(object sender, PinchStartedGestureEventArgs e)
        {

        }

        void PinchDelta(object sender, PinchGestureEventArgs e)
        {

        }

        void PinchEnd(object sender, PinchGestureEventArgs e)
        {

        }
        #endregion
    }
}
