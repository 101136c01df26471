/*
 * Holds an in-memory catalogue of books and bookmarks, addressed by list position, and saves it to
 * and restores it from a text file in isolated storage. Book and CBookMark are plain value
 * holders. BookManange owns both lists, numbers books by their position when they are added and
 * offers index-based getters. WriteConfiguration writes a header line, a BookList block and a
 * BookMarkList block with one line per item. ReadConfiguration walks those lines in the same fixed
 * order and takes each item's quoted values by position, not by attribute name, so both methods
 * must keep the same line and value order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Resources;
using System.Windows;
using System.IO.IsolatedStorage;
using System.IO;

namespace IBook
{
    public class Book
    {
        private int _bookID;
        public int bookID 
        {
            get { return _bookID; }
            set { _bookID = value; }
        }
        private string _bookName;
        public string bookName 
        {
            get { return _bookName; }
            set { _bookName = value; }
        }
        private int _bookPageCount;
        public int bookPageCount 
        {
            get { return _bookPageCount; }
            set { _bookPageCount = value; }
        }
        private string _bookAuthor;
        public string bookAuthor 
        {
            get { return _bookAuthor; }
            set { _bookAuthor = value; }
        }
        /// <summary>
        /// Only the name is set here; the author stays null, and the ID and page count stay 0 until
        /// they are assigned.
        /// </summary>
        public Book(string bookName)
        {
            this.bookName = bookName;
        }
        public Book(string Name, string Author, int pageCount)
        {
            this.bookName = Name;
            this.bookAuthor = Author;
            this.bookPageCount = pageCount;
        }
    }
    public class CBookMark 
    {
        private int _bookID;
        public int bookID 
        {
            get { return _bookID; }
            set { _bookID = value; }
        }
        private int _pageID;
        public int pageID 
        {
            get { return _pageID; }
            set { _pageID = value; }
        }
        private string _firstSentence;
        public string firstSentence 
        {
            get { return _firstSentence; }
            set { _firstSentence = value; }
        }
        public CBookMark(int bookID, int pageID, string Content)
        {
            this.bookID = bookID;
            this.pageID = pageID;
            firstSentence = Content;
        }
        public CBookMark()
        {

        }
    }
    public class BookManange
    {

        #region 成员变量
        //藏书目录
        private string _libraryPath;

        //分页高度
        public int valuePageHeight= 500;

        //字体大小
        private int _FontWidth= 20;

        //分页行数
        private int _LineCount = 60;

        //分行数量
        private int _pageLineCount = 60;

        //藏书清单
        public List<Book> listBook = new List<Book>();

        //书签清单
        public List<CBookMark> listBookMark = new List<CBookMark>();

        #endregion

        #region 构造函数
        public BookManange(string libraryPath)
        {
            // The path is only stored; the storage calls in this class use the fixed library
            // directory instead.
            this.libraryPath = libraryPath;
            // The directory is created up front because WriteConfiguration opens
            // library/config.txt inside it, and creating a file in a missing directory fails.
            if (!IsolatedStorageFile.GetUserStoreForApplication().DirectoryExists("library"))//如果该目录不存在，就创建一个  
            {
                IsolatedStorageFile.GetUserStoreForApplication().CreateDirectory("library");
            }
        }
        #endregion
        #region 属性
        //藏书目录
        public string libraryPath 
        { 
            get { return _libraryPath; }
            set { _libraryPath = value; }
        }
        //当前查看书
        public int currentBookID { get; set; }

        //当前查看页码
        public int currentPageID { get; set; }

        //页面高度
        public int pageHeight 
        {
            get { return valuePageHeight; }
            set { valuePageHeight = value; }
        }

        //段落ID，指RTF TXT 之类
        public int sectionID { get; set; }

        //分行数量
        public int pageLineCount 
        {
            get { return _pageLineCount; }
            set { _pageLineCount = value; }
        }

        //字体大小
        public int FontWidth
        {
            get { return _FontWidth; }
            set { _FontWidth = value; }
        }
        //分页行数
        public int LineCount 
        {
            get { return _LineCount; }
            set { _LineCount = value; }
        }
        #endregion
        #region 方法
        private void ReadBook(string bookPath, string Des)
        {
        }

        //驱动从资源加载书本信息
        private int LoadBookDetail()
        {
            //直接从资源中读取数据
            System.IO.Stream strTxT = Application.GetResourceStream(new Uri("/IBook;component/books/Detail.txt", UriKind.Relative)).Stream;
            if (strTxT.Length <= 0) return 0;
            StreamReader sr = new StreamReader(strTxT);
            // Lines are taken in pairs, name then author, and each pair is added with page count
            // 0. With an odd line count the last ReadLine returns null, so the final book has a
            // null author.
            while (!sr.EndOfStream)
            {
                //读取第一行 书名
                string BookName = sr.ReadLine();
                string Author = sr.ReadLine();
                AddBook(BookName, Author, 0);
            }
            sr.Close();
            return GetBookCount();
        }

        //添加图书
        public int AddBook(string Name,string Author,int pageCount)
        {
            Book b = new Book(Name, Author, pageCount);
            // The ID is the count before the add, so books get IDs 0, 1, 2 in order, and each ID
            // equals its list index while the list is only appended to. For example, adding to a
            // two-book list sets ID 2 and returns 3.
            b.bookID = this.listBook.Count;
            this.listBook.Add(b);
            return listBook.Count;
        }

        //添加图书
        public int AddBook(Book book) 
        {
            // Any ID the book already carries is replaced by its position in the list.
            book.bookID = this.listBook.Count;
            this.listBook.Add(book);
            return listBook.Count;
        }

        //获得图书名
        public string GetBookName(int ID)
        {
            // ID is a list index here. A value outside 0 to GetBookCount() - 1 throws
            // ArgumentOutOfRangeException, as in the other index-based getters.
            return this.listBook[ID].bookName;
        }

        public string GetBookAuthor(int ID)
        {
            return this.listBook[ID].bookAuthor;
        }

        //获得图书页数
        public int GetBookPageCount(int ID)
        {
            return this.listBook[ID].bookPageCount;
        }

        //设置图书页数
        public void SetBookPageCount(int ID, int Count)
        {
            this.listBook[ID].bookPageCount = Count;
        }

        //获得图书数量
        public int GetBookCount()
        {
            return listBook.Count;
        }

        //获得BookMark数量
        public int GetBookMarkCount()
        {
            return listBookMark.Count;
        }

        //书籍ID
        public int GetBookID(int bookMarkID)
        {
            // bookMarkID is the bookmark's position in listBookMark, not a stored key.
            return this.listBookMark[bookMarkID].bookID;
        }
        //页码
        public int GetPageID(int bookMarkID)
        {
            return this.listBookMark[bookMarkID].pageID;

        }

        //添加书签
        public int AddBookMark(int bookID, int pageID, string Content)
        {
            // Bookmarks get no ID of their own; the returned count minus one is the new bookmark's
            // index.
            CBookMark b = new CBookMark(bookID, pageID, Content);
            listBookMark.Add(b);
            return listBookMark.Count;
        }

        //添加书签
        public int AddBookMark(CBookMark bookMark)
        {
            listBookMark.Add(bookMark);
            return listBookMark.Count;
        }

        public void RemoveBookMark(int index)
        {
            // Removing shifts every later bookmark down by one, so an index a caller holds for one
            // of those bookmarks then refers to the next one.
            listBookMark.RemoveAt(index);
        }
        //获得书签内容
        public string GetBookMarkContent(int ID)
        {
            return this.listBookMark[ID].firstSentence;
        }

        //MARK: - 配置信息
        //写配置信息
        public void WriteConfiguration()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            store.FileExists("library/config.txt");
            // FileMode.Create truncates an existing file, so each call rewrites the whole
            // configuration from the current lists.
            using (IsolatedStorageFileStream fs = store.OpenFile("library/config.txt", FileMode.Create))
            {
                StreamWriter sw = new StreamWriter(fs);
                String informationStr;
                char Quote = '"';
                informationStr = "<BookManage>";
                sw.WriteLine(informationStr);
                informationStr = "<BookList>";
                sw.WriteLine(informationStr);
                // A book with ID 0, name A, author B and 12 pages becomes the line <BookID="0"
                // Name="A" Author="B" PageCount="12" />.
                for (int i = 0; i < this.listBook.Count; i++)
                {
                    // Each line carries its values in a fixed order, each wrapped in double
                    // quotes, because the readers take values by position rather than by attribute
                    // name. Quotes inside a text are escaped, so that they can't end the value.
                    informationStr = "<" + "BookID=" + Quote + this.listBook[i].bookID + Quote;
                    // Escape passes a null name through as null, which concatenates as an empty
                    // string. A missing name is therefore written as Name="" and read back as an
                    // empty string.
                    informationStr += " Name=" + Quote + Escape(this.listBook[i].bookName) + Quote;
                    informationStr += " Author=" + Quote + Escape(this.listBook[i].bookAuthor) + Quote;
                    // The closing quote of every value, the last one included, is followed by a
                    // space because the line ends in " />". The reader relies on that quote-space
                    // pair to find where each value ends.
                    informationStr += " PageCount=" + Quote + this.listBook[i].bookPageCount + Quote ;
                    informationStr += (" />");
                    sw.WriteLine(informationStr);
                }
                informationStr = "</BookList>";
                sw.WriteLine(informationStr);
                informationStr = "<BookMarkList>";
                sw.WriteLine(informationStr);
                for (int i = 0; i < this.listBookMark.Count; i++)
                {
                    informationStr = "<" + "BookID=" + Quote + this.listBookMark[i].bookID + Quote;
                    informationStr += " FirstLine=" + Quote + Escape(this.listBookMark[i].firstSentence) + Quote;
                    informationStr += " PageID="+ Quote + this.listBookMark[i].pageID+ Quote ;
                    informationStr += (" />");
                    sw.WriteLine(informationStr);
                }
                informationStr = "</BookMarkList>";
                sw.WriteLine(informationStr);
                informationStr = "</BookManage>";
                sw.WriteLine(informationStr);
                // Closing the writer flushes its buffer into the file before the using block
                // disposes the stream.
                sw.Close();
            }
        }

        //读配置信息
        public void ReadConfiguration()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Without a saved file, the lists are left as they are.
            if (! store.FileExists("library/config.txt"))
            {

                return;
            }
            using (IsolatedStorageFileStream fs = store.OpenFile("library/config.txt", FileMode.Open))
            {
                StreamReader sr = new StreamReader(fs);
                String readStr;
                readStr = sr.ReadLine();
                // An empty file yields a null first line, which ends the read with nothing loaded.
                if (string.IsNullOrEmpty(readStr))
                {
                    sr.Close();
                    return;
                }
                //<BookList>
                readStr = sr.ReadLine();
                //处理book
                readStr = sr.ReadLine();
                // Lines are read by position, so the header and the BookList opener are skipped
                // without checking their text. The loop runs until a line equals </BookList>
                // exactly. If the file ends first, ReadLine returns null and the comparison throws
                // NullReferenceException.
                while (readStr.CompareTo("</BookList>") != 0)
                {
                    // Parsed items are appended to the current lists, which are not cleared first.
                    SplitBookDetail(readStr);
                    readStr = sr.ReadLine();
                }
                //<BookMarkList>
                readStr = sr.ReadLine();
                //处理BookMark
                readStr = sr.ReadLine();
               
                while (readStr.CompareTo("</BookMarkList>") != 0)
                {
                    SplitBookmarketDetail(readStr);
                    readStr = sr.ReadLine();
                }
                //</BookManage>
                readStr = sr.ReadLine();
                sr.Close();
            }
        }
        //拆分书签
        private void SplitBookmarketDetail(string rsc)
        {
            string str = rsc;
            int index = 0;
            int iS = 0;
            int iE = 0;
            string BookID = null;
            int iBookID = 0;
            string PageID = null;
            int iPageID = 0;
            string firstLine = null;
            // Scans every two-character window: =" marks where a value begins, and a quote
            // followed by a space marks where it ends. Escape turns every quote inside a value
            // into &quot;, so that pair can only occur at the end of a value.
            for (; index < rsc.Length-1; index++)
            {
                str = rsc.Substring(index,2);
                if (str.CompareTo("=\"") == 0)
                {
                    // Moving index to the opening quote makes the next window start at the value's
                    // first character. A value that begins with a space, as in FirstLine=" x", is
                    // then not ended at the opening quote with a negative length.
                    iS = index+2;
                    // Skips the opening quote; the value, maybe empty, starts at iS.
                    index = iS - 1;
                }
                else if (str.CompareTo("\" ") == 0)
                {
                    iE = index;
                    // Each finished value fills the first empty slot in the order BookID,
                    // FirstLine, PageID. For <BookID="3" FirstLine="Hi" PageID="7" />, =" is found
                    // at index 7, so iS is 9. The pair at index 10 gives BookID "3", and the next
                    // two pairs fill Hi and 7.
                    if (string.IsNullOrEmpty(BookID))
                    {
                        BookID = rsc.Substring(iS, iE - iS);
                        // Convert.ToInt16 throws FormatException on non-numeric text and
                        // OverflowException above 32767, for example an ID or page of 40000.
                        iBookID = Convert.ToInt16(BookID);
                    }
                    else if(firstLine == null)
                    {
                        // firstLine is checked against null, not against emptiness, so an empty
                        // first sentence still counts as filled and the next value goes to PageID.
                        firstLine = Unescape(rsc.Substring(iS, iE - iS));
                    }
                    else if (string.IsNullOrEmpty(PageID))
                    {
                        PageID = rsc.Substring(iS, iE - iS);
                        iPageID = Convert.ToInt16(PageID);
                    }
                }
            }
            // Values not found in the line stay at their defaults: 0 for the numbers and null for
            // the text.
            CBookMark book = new CBookMark( iBookID, iPageID, firstLine);
            listBookMark.Add(book);
        }
        //拆分书籍信息
        private void SplitBookDetail(string rsc)
        {
            string str = rsc;
            int index = 0;
            int iS = 0;
            int iE = 0;
            string BookID = null;
            int iBookID = 0;
            string Name = null;
            string Author = null;
            string BookPageCount = null;
            // The same quote-pair scan as for bookmarks, filling BookID, Name, Author and
            // PageCount in turn.
            for (; index < rsc.Length - 1; index++)
            {
                str = rsc.Substring(index, 2);
                if (str.CompareTo("=\"") == 0)
                {
                    iS = index + 2;
                }
                else if (str.CompareTo("\" ") == 0)
                {
                    iE = index;
                    if (string.IsNullOrEmpty(BookID))
                    {
                        BookID = rsc.Substring(iS, iE - iS);
                        iBookID = Convert.ToInt16(BookID);
                    }
                    else if (Name == null)
                    {
                        Name = Unescape(rsc.Substring(iS, iE - iS));
                    }
                    else if (Author == null)
                    {
                        Author = Unescape(rsc.Substring(iS, iE - iS));
                    }
                    else if (string.IsNullOrEmpty(BookPageCount))
                    {
                        // The page count is kept as text and converted once the line is done. When
                        // the line has fewer than four values, Convert.ToInt16 receives a null
                        // count and gives 0.
                        BookPageCount = rsc.Substring(iS, iE - iS);
                    }
                }
            }
            // Values are assigned in order BookID, Name, Author, PageCount.
            Book b = new Book(Name, Author, Convert.ToInt16( BookPageCount));
            b.bookID = iBookID;
            AddBook(b);
        }

        //值中的引号写作 &quot;，& 写作 &amp;
        private static string Escape(string value)
        {
            // Ampersands are replaced first, so the & in each inserted &quot; is not escaped
            // again; null passes through as null.
            return value == null ? null : value.Replace("&", "&amp;").Replace("\"", "&quot;");
        }

        private static string Unescape(string value)
        {
            // The reverse order matters. A literal &quot; in the text was written as &amp;quot;,
            // which has no &quot; match, so only the &amp; step restores it. Only substrings reach
            // this method, so value is never null.
            return value.Replace("&quot;", "\"").Replace("&amp;", "&");
        }

        //按照读出来的字符串 组织成Book
        private void AssembleBookDetail(string rsc) 
        {
        }

        //获得字体大小
        public int GetFontWith()
        {
            return FontWidth;
        }

        //获得一页分行数量
        public int GetLineCount()
        {
            return LineCount;
        }
        #endregion
    }
}
