// Stand-in for the phone's XAML reader and resource lookup: builds a view's element tree onto its
// object, wires its events to that object's methods, and fills data templates.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>"/Assembly;component/path": that assembly's embedded resource, ignoring case; null when none.</summary>
        internal static Stream Open(Uri uri)
        {
            string address = uri.OriginalString;
            int mark = address.IndexOf(";component/", StringComparison.Ordinal);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == address.Substring(1, mark - 1));
            string path = address.Substring(mark + ";component/".Length);
            string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Equals(path, StringComparison.OrdinalIgnoreCase));
            return name == null ? null : assembly.GetManifestResourceStream(name);
        }

        private static XElement Read(Uri uri)
        {
            Stream stream = Open(uri) ?? throw new FileNotFoundException("No resource " + uri);
            return XDocument.Load(stream).Root;
        }

        internal static void Load(object component, Uri uri)
        {
            if (component is FrameworkElement element)
                element.Names = new Dictionary<string, object>();
            Build(Read(uri), component, component, null);
        }

        /// <summary>Constructs the x:Class of the app's XAML at the given path; the query is dropped.</summary>
        internal static PhoneApplicationPage CreatePage(Uri source)
        {
            Assembly app = Application.Current.GetType().Assembly;
            string path = source.OriginalString.Split('?')[0];
            XElement root = Read(new Uri("/" + app.GetName().Name + ";component" + path, UriKind.Relative));
            return (PhoneApplicationPage)Activator.CreateInstance(app.GetType((string)root.Attribute(X + "Class")));
        }

        /// <summary>The template's tree with the item as DataContext and its {Binding Path} values read from it.</summary>
        internal static FrameworkElement Fill(DataTemplate template, object item)
        {
            List<(object, PropertyInfo, string)> bindings = new List<(object, PropertyInfo, string)>();
            FrameworkElement element = (FrameworkElement)Create(template.Markup, template.Owner, bindings);
            element.DataContext = item;
            foreach ((object target, PropertyInfo property, string path) in bindings)
            {
                object source = ((FrameworkElement)target).DataContext;
                property.SetValue(target, source?.GetType().GetProperty(path)?.GetValue(source)?.ToString());
            }
            return element;
        }

        private static object Create(XElement markup, object root, List<(object, PropertyInfo, string)> bindings)
        {
            Type type = Resolve(markup.Name) ?? throw new InvalidOperationException("Unknown element " + markup.Name);
            if (type == typeof(DataTemplate))
                return new DataTemplate { Markup = markup.Elements().Single(), Owner = root };
            object element = Activator.CreateInstance(type);
            Build(markup, element, root, bindings);
            return element;
        }

        // bindings is null while a view is loaded, and collects a template's {Binding} while it is filled.
        private static void Build(XElement markup, object element, object root, List<(object, PropertyInfo, string)> bindings)
        {
            Type type = element.GetType();
            foreach (XAttribute attribute in markup.Attributes())
            {
                string name = attribute.Name.LocalName, text = attribute.Value;
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)element).Name = text;
                    if (bindings == null && root is FrameworkElement scope)
                        scope.Names[text] = element;
                    continue;
                }
                // Attached properties written as attributes, such as Grid.Row="1", are skipped
                // here along with every prefixed attribute other than x:Name, so they never take
                // effect. The phone's XAML parser applies attached properties given as attributes.
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None || name.Contains('.'))
                    continue;
                EventInfo handler = type.GetEvent(name);
                if (handler != null)
                {
                    MethodInfo method = root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new MissingMethodException(root.GetType().FullName, text);
                    handler.AddEventHandler(element, method.CreateDelegate(handler.EventHandlerType, root));
                    continue;
                }
                PropertyInfo property = type.GetProperty(name);
                // A name that is neither an event nor a writable property is ignored without a
                // word. The phone's XAML parser instead stops with a parse error for an unknown
                // attribute.
                if (property == null || !property.CanWrite)
                    continue;
                // A {Binding} is kept only while a template is filled, read once from the
                // DataContext and set as its ToString() text. Any other brace value, such as
                // {StaticResource}, is dropped. On the phone those extensions are resolved, and a
                // binding stays attached to its source.
                if (text.StartsWith("{Binding"))
                    bindings?.Add((element, property, text.Substring(8).Trim(' ', '}')));
                else if (!text.StartsWith("{"))
                    property.SetValue(element, FromText(text, property.PropertyType));
            }
            foreach (XElement child in markup.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot < 0)
                {
                    AddChild(element, Create(child, root, bindings));
                    continue;
                }
                // A property element: sets or adds to the member, or calls the owner's static SetProp.
                string member = local.Substring(dot + 1);
                PropertyInfo property = type.GetProperty(member);
                MethodInfo setter = property == null ? Resolve(child.Name.Namespace + local.Substring(0, dot))?.GetMethod("Set" + member) : null;
                if (property == null && setter == null)
                    continue;
                foreach (XElement valueMarkup in child.Elements())
                {
                    object value = Create(valueMarkup, root, bindings);
                    if (setter != null)
                        setter.Invoke(null, new[] { element, value });
                    else if (property.GetValue(element) is IList list)
                        list.Add(value);
                    else
                        property.SetValue(element, value);
                }
            }
        }

        private static void AddChild(object parent, object child)
        {
            switch (parent)
            {
                case Panel panel:
                    panel.Children.Add((UIElement)child);
                    break;
                case ItemsControl items:
                    items.Items.Add(child);
                    break;
                case ContentControl content:
                    content.Content = child;
                    break;
                case ApplicationBar bar:
                    (child is ApplicationBarIconButton ? bar.Buttons : bar.MenuItems).Add(child);
                    break;
                case Application application:
                    application.ApplicationLifetimeObjects.Add(child);
                    break;
            }
        }

        // The default xmlns gives System.Windows.Controls, then System.Windows; clr-namespace:NS gives NS.
        private static Type Resolve(XName name)
        {
            string xmlns = name.NamespaceName;
            string[] namespaces = xmlns.StartsWith("clr-namespace:") ? new[] { xmlns.Substring(14).Split(';')[0] }
                : xmlns == Presentation ? new[] { "System.Windows.Controls", "System.Windows" } : new string[0];
            return namespaces.SelectMany(ns => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name.LocalName)))
                .FirstOrDefault(t => t != null);
        }

        private static object FromText(string text, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
