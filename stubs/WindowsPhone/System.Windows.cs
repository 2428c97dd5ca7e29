// Stand-in for the phone runtime (System.Windows); no part of the app. Plain properties and
// events, no layout or rendering.
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows {
    public enum Visibility { Visible, Collapsed }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public class RoutedEventArgs : EventArgs {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>
    /// Anything that XAML can name. Parent is the element that holds this one.
    /// </summary>
    public class DependencyObject {
        public string Name { get; set; }
        public DependencyObject Parent { get; internal set; }

        /// <summary>
        /// Where a XAML child element goes; elements that hold no children ignore it.
        /// </summary>
        internal virtual void AddChild(object child) {
        }

        internal void Adopt(object child) {
            if (child is DependencyObject) {
                ((DependencyObject)child).Parent = this;
            }
        }
    }

    /// <summary>
    /// The content of a DataTemplate is not built.
    /// </summary>
    public class DataTemplate : DependencyObject {
    }

    public class UIElement : DependencyObject {
        public Visibility Visibility { get; set; }

        public event RoutedEventHandler GotFocus;

        /// <summary>
        /// GotFocus bubbles from the focused element up through its parents.
        /// </summary>
        internal void RaiseGotFocus(RoutedEventArgs e) {
            for (DependencyObject element = this; element != null; element = element.Parent) {
                UIElement uiElement = element as UIElement;
                if (uiElement != null && uiElement.GotFocus != null) {
                    uiElement.GotFocus(this, e);
                }
            }
        }
    }

    public class FrameworkElement : UIElement {
        public object Tag { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Names from the XAML that this element is the root of; null for other elements.
        /// </summary>
        internal Dictionary<string, object> NameScope { get; set; }

        /// <summary>
        /// Looks the name up in the nearest name scope at or above this element.
        /// </summary>
        public object FindName(string name) {
            for (DependencyObject element = this; element != null; element = element.Parent) {
                FrameworkElement frameworkElement = element as FrameworkElement;
                if (frameworkElement != null && frameworkElement.NameScope != null) {
                    object found;
                    frameworkElement.NameScope.TryGetValue(name, out found);
                    return found;
                }
            }
            return null;
        }
    }

    public class Application {
        public static Application Current { get; private set; }

        public Dictionary<string, object> Resources { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Raised by Terminate(); the host ends when it is.
        /// </summary>
        public event EventHandler Terminated;

        public Application() {
            Current = this;
        }

        public void Terminate() {
            if (Terminated != null) {
                Terminated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the element tree of the XAML that the URI names ("/Assembly;component/Path.xaml")
        /// into the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator) {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Assembly assembly = Assembly.Load(new AssemblyName(parts[0]));
            XamlLoader.Load((FrameworkElement)component, XamlLoader.Read(assembly, parts[1]));
        }
    }
}
