// Stand-in for the phone runtime's XAML reader; no part of the app.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Windows {
    /// <summary>
    /// Builds an element tree from XAML: types from the xmlns, names into the root's name scope,
    /// events joined to the root's methods, children, resources, string properties and
    /// {Binding Path=..., Source={StaticResource ...}} read once. Everything else is passed over.
    /// </summary>
    internal static class XamlLoader {
        private static readonly XNamespace XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] PresentationClrNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Documents" };
        private static readonly Regex BindingPattern = new Regex(@"^\{Binding\s+Path=([\w.]+),\s*Source=\{StaticResource\s+(\w+)\}\s*\}$");

        internal static XElement Read(Assembly assembly, string path) {
            using (Stream stream = assembly.GetManifestResourceStream(path.TrimStart('/'))) {
                if (stream == null) {
                    throw new InvalidOperationException("No XAML " + path + " in " + assembly.GetName().Name);
                }
                return XDocument.Load(stream).Root;
            }
        }

        internal static void Load(FrameworkElement root, XElement element) {
            root.NameScope = new Dictionary<string, object>();
            Apply(root, root, element);
        }

        private static void Apply(FrameworkElement root, DependencyObject target, XElement element) {
            foreach (XAttribute attribute in element.Attributes()) {
                if (attribute.IsNamespaceDeclaration) {
                    continue;
                }
                if (attribute.Name == XamlNamespace + "Name") {
                    target.Name = attribute.Value;
                    if (target != root) {
                        root.NameScope[attribute.Value] = target;
                    }
                } else if (attribute.Name.Namespace == XNamespace.None && !attribute.Name.LocalName.Contains(".")) {
                    SetMember(root, target, attribute.Name.LocalName, attribute.Value);
                }
            }

            foreach (XElement childElement in element.Elements()) {
                string name = childElement.Name.LocalName;
                if (name.EndsWith(".Resources")) {
                    foreach (XElement entry in childElement.Elements()) {
                        string key = (string)entry.Attribute(XamlNamespace + "Name") ?? (string)entry.Attribute(XamlNamespace + "Key");
                        object resource = Create(entry);
                        ((FrameworkElement)target).Resources[key] = resource;
                        root.NameScope[key] = resource;
                    }
                } else if (!name.Contains(".")) {
                    DependencyObject child = (DependencyObject)Create(childElement);
                    Apply(root, child, childElement);
                    target.AddChild(child);
                }
            }
        }

        /// <summary>
        /// Creates the element's type; the default namespace means System.Windows, .Controls or
        /// .Documents, a clr-namespace prefix means that namespace in any loaded assembly.
        /// </summary>
        internal static object Create(XElement element) {
            string xmlns = element.Name.NamespaceName;
            string[] clrNamespaces = xmlns == PresentationNamespace ? PresentationClrNamespaces : new[] { xmlns.Split(';')[0].Replace("clr-namespace:", "") };
            foreach (string clrNamespace in clrNamespaces) {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                    Type type = assembly.GetType(clrNamespace + "." + element.Name.LocalName);
                    if (type != null) {
                        return Activator.CreateInstance(type);
                    }
                }
            }
            throw new InvalidOperationException("Unknown XAML element " + element.Name);
        }

        private static void SetMember(FrameworkElement root, DependencyObject target, string name, string value) {
            EventInfo eventInfo = target.GetType().GetEvent(name);
            if (eventInfo != null) {
                MethodInfo handler = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, root, handler));
                return;
            }

            PropertyInfo property = target.GetType().GetProperty(name);
            // The phone runtime's parser converts attribute text to the property's type; here
            // properties of any other type, such as bool or Visibility, keep their values, and
            // unknown or read-only names are skipped instead of failing.
            if (property == null || property.SetMethod == null || !property.SetMethod.IsPublic ||
                (property.PropertyType != typeof(string) && property.PropertyType != typeof(object))) {
                return;
            }
            if (value.StartsWith("{")) {
                Match binding = BindingPattern.Match(value);
                if (!binding.Success) {
                    return;
                }
                // StaticResource is looked up only in the application's resources, whereas the
                // phone runtime searches the element's and its ancestors' resources first.
                object source = Application.Current.Resources[binding.Groups[2].Value];
                foreach (string part in binding.Groups[1].Value.Split('.')) {
                    source = source.GetType().GetProperty(part).GetValue(source);
                }
                // The result is stored as text even for an object property, where a real binding
                // would pass the value itself.
                value = source == null ? null : source.ToString();
            }
            property.SetValue(target, value);
        }
    }
}
