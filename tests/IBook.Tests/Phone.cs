using System.IO.IsolatedStorage;
using WindowsPhone;
using Xunit;

// The app's state is static, as on the phone: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IBook.Tests
{
    /// <summary>Starts the app as the example does.</summary>
    static class Phone
    {
        /// <summary>A new install: nothing saved yet.</summary>
        public static PhoneHost LaunchNew()
        {
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            IsolatedStorageFile.GetUserStoreForApplication().CreateDirectory("library");
            return Launch();
        }

        /// <summary>A new process: the manager's lists start empty. Reactivated: the phone ended the app after Deactivated.</summary>
        public static PhoneHost Launch(bool reactivated = false)
        {
            App.bookManage.listBook.Clear();
            App.bookManage.listBookMark.Clear();
            return new PhoneHost(new App(), "/MainPage.xaml", reactivated);
        }

        /// <summary>Opens a book from the list and waits until it is shown.</summary>
        public static void Open(PhoneHost phone, int book)
        {
            phone.Tap("Contents", book);
            phone.Wait();
        }
    }
}
