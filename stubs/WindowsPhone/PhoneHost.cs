// Stand-in for the phone itself: it launches the app, opens its start page, passes the user's input to
// the UI thread and shows the screen, as text. Run reads one command a line and prints the screen after each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public class PhoneHost
    {
        private readonly Dispatcher dispatcher = Deployment.Current.Dispatcher;
        private readonly PhoneApplicationService service;
        private readonly PhoneApplicationFrame frame = PhoneApplicationFrame.Current;

        /// <summary>Raises Launching, or Activated for an app that the phone ended after Deactivated, and
        /// opens the start page, on this thread as the UI thread.</summary>
        public PhoneHost(Application app, string startPage, bool reactivated = false)
        {
            dispatcher.Reset(Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            MessageBox.Shown.Clear();
            service = app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().Single();
            if (reactivated)
                service.RaiseActivated();
            else
                service.RaiseLaunching();
            frame.Navigate(new Uri(startPage, UriKind.Relative));
            Pump();
        }

        public bool Closed { get; private set; }

        public PhoneApplicationPage Page => (PhoneApplicationPage)frame.Content;

        /// <summary>Taps item index of a list: a ListBox selects it and raises Tap, a ListPicker selects it.</summary>
        public void Tap(string name, int index)
        {
            Selector list = (Selector)Page.FindName(name);
            list.SelectedIndex = index;
            if (list is ListBox)
                list.RaiseTap();
            Pump();
        }

        public void Type(string name, string text)
        {
            ((TextBox)Page.FindName(name)).Text = text;
            Pump();
        }

        /// <summary>Taps the application bar button or menu item with that text.</summary>
        public void Click(string text)
        {
            BarItems().First(b => b.Text == text).RaiseClick();
            Pump();
        }

        /// <summary>Holds item index of a list and picks the context menu item with that header.</summary>
        public void Menu(string name, int index, string header)
        {
            FrameworkElement item = ((ItemsControl)Page.FindName(name)).Containers[index];
            ContextMenu menu = (ContextMenu)FindAttached(item, "ContextMenu");
            menu.Items.OfType<MenuItem>().First(m => m.Header == header).RaiseClick();
            Pump();
        }

        public void Flick(bool right)
        {
            GestureListener listener = (GestureListener)FindAttached(Page, "GestureListener");
            listener.RaiseFlick(new FlickGestureEventArgs { Direction = Orientation.Horizontal, HorizontalVelocity = right ? 1000 : -1000 });
            Pump();
        }

        /// <summary>The Back key: BackKeyPress may cancel it, else back one page; on the first page the app closes.</summary>
        public void Back()
        {
            CancelEventArgs e = new CancelEventArgs();
            Page.RaiseBackKeyPress(e);
            if (!e.Cancel && !frame.GoBack())
                Close();
            Pump();
        }

        /// <summary>Waits at most 30 s for the next work queued on the UI thread, and runs it.</summary>
        public void Wait()
        {
            dispatcher.RunNext(true, TimeSpan.FromSeconds(30));
            Pump();
        }

        /// <summary>The user switches to another app: Deactivated.</summary>
        public void Deactivate()
        {
            service.RaiseDeactivated();
            Pump();
        }

        public void Close()
        {
            if (Closed)
                return;
            Closed = true;
            service.RaiseClosing();
        }

        public string Screen()
        {
            if (Closed)
                return "== closed ==\n";
            StringBuilder screen = new StringBuilder("== " + Page.GetType().Name + " ==\n");
            foreach (string message in MessageBox.Shown)
                Line(screen, "message: " + message);
            MessageBox.Shown.Clear();
            Show(screen, Page);
            if (Page.ApplicationBar != null)
                Line(screen, "app bar: " + string.Join(", ", BarItems().Select(b => b.Text)));
            return screen.ToString();
        }

        public void Run(TextReader input, TextWriter output)
        {
            output.Write(Screen());
            string line;
            while (!Closed && (line = input.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                switch (words[0])
                {
                    case "tap": Tap(words[1], int.Parse(words[2])); break;
                    case "type": Type(words[1], string.Join(" ", words.Skip(2))); break;
                    case "click": Click(string.Join(" ", words.Skip(1))); break;
                    case "menu": Menu(words[1], int.Parse(words[2]), string.Join(" ", words.Skip(3))); break;
                    case "flick": Flick(words[1] == "right"); break;
                    case "back": Back(); break;
                    case "wait": Wait(); break;
                    default: output.WriteLine("unknown command: " + line); continue;
                }
                output.Write(Screen());
            }
            if (!Closed)
            {
                Close();
                output.Write(Screen());
            }
        }

        // Runs what the UI thread queued itself, such as a navigation.
        private void Pump()
        {
            while (dispatcher.RunNext(false, TimeSpan.Zero))
            {
            }
        }

        private IEnumerable<ApplicationBarMenuItem> BarItems()
        {
            return Page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Concat(Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>());
        }

        // The first value of that attached property set on the node or below it.
        private static object FindAttached(object node, string property)
        {
            return Tree(node).Select(e => e.Attached.GetValueOrDefault(property)).First(v => v != null);
        }

        private static IEnumerable<FrameworkElement> Tree(object node)
        {
            if (!(node is FrameworkElement element))
                yield break;
            yield return element;
            IEnumerable children = node is Panel panel ? panel.Children
                : node is ItemsControl items ? items.Containers
                : node is ContentControl content ? new[] { content.Content } : new object[0];
            foreach (object child in children)
                foreach (FrameworkElement descendant in Tree(child))
                    yield return descendant;
        }

        // Shown elements in tree order; hidden ones and their children are left out.
        private static void Show(StringBuilder screen, object node)
        {
            if (node is UIElement shown && shown.Visibility == Visibility.Collapsed)
                return;
            switch (node)
            {
                case TextBlock text:
                    Line(screen, text.Text);
                    break;
                case TextBox box:
                    Line(screen, box.Name + ": [" + box.Text + "]");
                    break;
                case ProgressBar _:
                    Line(screen, "(busy)");
                    break;
                case Selector list:
                    for (int i = 0; i < list.Containers.Count; i++)
                        Line(screen, list.Name + "[" + i + "]: " + (list is ListPicker && i == list.SelectedIndex ? "* " : "") + ItemText(list.Containers[i]));
                    break;
                case Panel panel:
                    foreach (UIElement child in panel.Children)
                        Show(screen, child);
                    break;
                case ContentControl content:
                    Show(screen, content.Content);
                    break;
            }
        }

        // A templated item shows its TextBlocks' texts and its Images' sources; another, its ToString().
        private static string ItemText(FrameworkElement container)
        {
            object content = (container as ContentControl)?.Content ?? container;
            if (!(content is FrameworkElement template))
                return content?.ToString();
            IEnumerable<FrameworkElement> tree = Tree(template);
            return string.Join(" | ", tree.OfType<TextBlock>().Select(t => t.Text).Concat(tree.OfType<Image>().Select(i => i.Source)));
        }

        // A line break inside a text starts a new line indented by two spaces.
        private static void Line(StringBuilder screen, string text)
        {
            if (!string.IsNullOrEmpty(text))
                screen.Append(text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\n  ")).Append('\n');
        }
    }
}
