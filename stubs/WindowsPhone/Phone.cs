// Stand-in for Microsoft.Phone (frame, pages, application bar, app lifetime) and the phone toolkit
// (ListPicker, ContextMenu, MenuItem, GestureService): the members that IBook's code and XAML call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        // The frame that the app created, which the host shows.
        internal static PhoneApplicationFrame Current;

        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService navigationService;

        public PhoneApplicationFrame()
        {
            Current = this;
            navigationService = new NavigationService(this);
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        /// <summary>
        /// Nothing in this stub raises this event, whereas the phone's frame raises it when a
        /// navigation fails.
        /// </summary>
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>Queued on the UI thread; the query is dropped and the page's x:Class constructed.</summary>
        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => Show(XamlLoader.CreatePage(source), true));
            return true;
        }

        /// <summary>Shows the previous page again, the same instance; false on the first page.</summary>
        internal bool GoBack()
        {
            if (backStack.Count == 0)
                return false;
            Show(backStack.Pop(), false);
            return true;
        }

        private void Show(PhoneApplicationPage page, bool forward)
        {
            // Both pages and Navigated receive this one empty args object, whereas on the phone
            // NavigationEventArgs carries the target Uri and Content.
            NavigationEventArgs e = new NavigationEventArgs();
            if (Content is PhoneApplicationPage old)
            {
                old.OnNavigatedFrom(e);
                if (forward)
                    backStack.Push(old);
            }
            Content = page;
            page.NavigationService = navigationService;
            page.OnNavigatedTo(e);
            Navigated?.Invoke(this, e);
            page.RaiseLoaded();
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public ApplicationBar ApplicationBar { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void RaiseBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
        }
    }

    public class ListPicker : Selector
    {
        /// <summary>Selects its first item when it gets one.</summary>
        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && Items.Count > 0)
                SelectedIndex = 0;
        }
    }

    public class ContextMenu : ItemsControl
    {
    }

    public static class ContextMenuService
    {
        /// <summary>The menu's items inherit the element's DataContext.</summary>
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            value.Parent = element;
            element.Attached["ContextMenu"] = value;
        }
    }

    public class MenuItem : Control
    {
        public string Header { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public static class GestureService
    {
        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            obj.Attached["GestureListener"] = value;
        }
    }

    public class GestureListener
    {
        public event EventHandler<FlickGestureEventArgs> Flick;

        internal void RaiseFlick(FlickGestureEventArgs e)
        {
            Flick?.Invoke(this, e);
        }
    }

    public class GestureEventArgs : EventArgs
    {
    }

    public class FlickGestureEventArgs : GestureEventArgs
    {
        public Orientation Direction { get; internal set; }

        public double HorizontalVelocity { get; internal set; }
    }

    public class DragStartedGestureEventArgs : GestureEventArgs
    {
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
    }

    public class DragCompletedGestureEventArgs : GestureEventArgs
    {
    }

    public class PinchStartedGestureEventArgs : GestureEventArgs
    {
    }

    public class PinchGestureEventArgs : GestureEventArgs
    {
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>The stand-in only reactivates an app that the phone ended after Deactivated.</summary>
    public class ActivatedEventArgs : EventArgs
    {
        /// <summary>
        /// Always false in this stub, whereas on the phone it is true when the app resumes with its
        /// instance still in memory.
        /// </summary>
        public bool IsApplicationInstancePreserved { get; }
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }

        internal void RaiseActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void RaiseDeactivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }
    }

    public class ApplicationBar
    {
        /// <summary>
        /// These lists accept any number and kind of item here, whereas the phone's bar holds at
        /// most four icon buttons.
        /// </summary>
        public IList Buttons { get; } = new List<object>();

        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }
}
