// Stand-in for Silverlight's System.Windows.Controls on the phone: the controls that IBook's views hold,
// with the members that its code and XAML call. No layout and no drawing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value is FrameworkElement element)
                    element.Parent = this;
            }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class ListBoxItem : ContentControl
    {
    }

    public class ScrollViewer : ContentControl
    {
        // Scrolls the drawn content; nothing is drawn here.
        public void ScrollToVerticalOffset(double offset)
        {
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class ProgressBar : Control
    {
    }

    public class Image : FrameworkElement
    {
        /// <summary>
        /// Source is a plain string here, whereas Silverlight's Image.Source is an ImageSource.
        /// </summary>
        public string Source { get; set; }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            ((FrameworkElement)item).Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
        // The order in which children are drawn; nothing is drawn here.
        public static void SetZIndex(UIElement element, int value)
        {
        }
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class ItemCollection : ObservableCollection<object>
    {
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;

        // One per item: the item itself when it is an element, else a ListBoxItem holding its
        // template filled with it (or the item alone).
        internal readonly List<FrameworkElement> Containers = new List<FrameworkElement>();

        public ItemsControl()
        {
            ItemContainerGenerator = new ItemContainerGenerator(this);
            Items.CollectionChanged += (sender, e) => OnItemsChanged();
        }

        public ItemCollection Items { get; } = new ItemCollection();

        public DataTemplate ItemTemplate { get; set; }

        public ItemContainerGenerator ItemContainerGenerator { get; }

        /// <summary>Items follow the source, and its changes when it reports them.</summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= SourceChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged source)
                    source.CollectionChanged += SourceChanged;
                SourceChanged(null, null);
            }
        }

        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items.Clear();
            foreach (object item in itemsSource)
                Items.Add(item);
        }

        protected virtual void OnItemsChanged()
        {
            // Every change to Items rebuilds all containers in this stub, so a container fetched
            // before a change is no longer that item's container afterwards; Silverlight's
            // ItemsControl adds or removes containers only for the items that changed.
            Containers.Clear();
            foreach (object item in Items)
            {
                FrameworkElement container = item as FrameworkElement ?? new ListBoxItem
                {
                    DataContext = item,
                    Content = ItemTemplate == null ? item : XamlLoader.Fill(ItemTemplate, item)
                };
                container.Parent = this;
                Containers.Add(container);
            }
        }
    }

    public class ItemContainerGenerator
    {
        private readonly ItemsControl owner;

        internal ItemContainerGenerator(ItemsControl owner)
        {
            this.owner = owner;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            int index = owner.Items.IndexOf(item);
            return index < 0 ? null : owner.Containers[index];
        }

        public int IndexFromContainer(DependencyObject container)
        {
            return owner.Containers.IndexOf(container as FrameworkElement);
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// In this stub the index is not moved or cleared when Items change, unlike Silverlight's
        /// Selector, which keeps its selection in step with its items.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                // The args here are empty, whereas Silverlight's carry AddedItems and
                // RemovedItems.
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }
    }

    public class ListBox : Selector
    {
    }
}
