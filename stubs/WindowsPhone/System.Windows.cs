// Stand-in for the phone's Silverlight runtime (System.Windows and the namespaces under it that the app
// uses): only the members that IBook's code and XAML call. Nothing is drawn; PhoneHost prints the tree.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        /// <summary>Opens "/Assembly;component/path", or gives null when that assembly holds no such resource.</summary>
        public static Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Stream stream = XamlLoader.Open(uriResource);
            return stream == null ? null : new Resources.StreamResourceInfo(stream);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
    }

    public class DependencyObject
    {
        // Attached properties set on this object (GestureService.GestureListener, ContextMenuService.ContextMenu).
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public event EventHandler<Input.GestureEventArgs> Tap;

        internal void RaiseTap()
        {
            Tap?.Invoke(this, new Input.GestureEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;

        // The names that the XAML loaded onto this object declares.
        internal Dictionary<string, object> Names;

        public string Name { get; set; }

        public DependencyObject Parent { get; internal set; }

        /// <summary>Inherited from the parent while this element sets none.</summary>
        public object DataContext
        {
            get { return dataContext ?? (Parent as FrameworkElement)?.DataContext; }
            set { dataContext = value; }
        }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return Names != null && Names.TryGetValue(name, out object element) ? element : null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class DataTemplate
    {
        // The template's root element, filled once per item, and the object whose methods its events call.
        internal XElement Markup;
        internal object Owner;
    }

    public enum MessageBoxResult
    {
        None,
        OK
    }

    public static class MessageBox
    {
        // Shown on the next screen.
        internal static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string messageBoxText)
        {
            Shown.Add(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread's queue. Work that the UI thread queues itself (navigation) runs before the host
    /// shows the screen; work from other threads (a page split, a download) waits for the host's wait.
    /// </summary>
    public class Dispatcher
    {
        private readonly List<(Action Work, bool FromUiThread)> queue = new List<(Action, bool)>();
        private Thread uiThread;

        public bool CheckAccess()
        {
            return Thread.CurrentThread == uiThread;
        }

        public void BeginInvoke(Action a)
        {
            lock (queue)
            {
                queue.Add((a, CheckAccess()));
                Monitor.PulseAll(queue);
            }
        }

        internal void Reset(Thread ui)
        {
            lock (queue)
                queue.Clear();
            uiThread = ui;
        }

        /// <summary>Runs the first work queued by the UI thread, or with anyThread the first of all,
        /// waiting at most timeout for it; false when there was none.</summary>
        internal bool RunNext(bool anyThread, TimeSpan timeout)
        {
            Action work;
            lock (queue)
            {
                DateTime deadline = DateTime.UtcNow + timeout;
                int i;
                while ((i = queue.FindIndex(q => anyThread || q.FromUiThread)) < 0)
                {
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(queue, left);
                }
                work = queue[i].Work;
                queue.RemoveAt(i);
            }
            work();
            return true;
        }
    }

    // Posts to the UI thread's queue, so that WebClient's completion arrives there.
    internal sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => d(state));
        }
    }
}

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            return (reference as FrameworkElement)?.Parent;
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }
}

namespace System.IO.IsolatedStorage
{
    // .NET's IsolatedStorageFile serves the files; only the settings store is stood in.
    public sealed class IsolatedStorageSettings
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }
    }
}

// Namespaces that the app only names in a using.
namespace System.Windows.Ink { public class Placeholder { } }
namespace System.Windows.Documents { public class Placeholder { } }
namespace System.Windows.Media.Animation { public class Placeholder { } }
namespace Microsoft.Phone.Info { public class Placeholder { } }
namespace Microsoft.Phone.Controls.Primitives { public class Placeholder { } }
