// Stand-in for the phone runtime (System.Windows.Controls); no part of the app. Plain properties
// and events, no layout or rendering.
using System.Collections.ObjectModel;
using System.Windows.Documents;

namespace System.Windows.Controls {
    /// <summary>
    /// Children of an element; each added child gets the owner as its Parent.
    /// </summary>
    public class ChildCollection<T> : Collection<T> {
        private readonly DependencyObject _owner;

        internal ChildCollection(DependencyObject owner) {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item) {
            // Any parent the item already has is overwritten, whereas the phone runtime throws
            // when an element that is already another element's child is added.
            _owner.Adopt(item);
            base.InsertItem(index, item);
        }
    }

    public class Control : FrameworkElement {
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gives the control the focus: its GotFocus and that of every parent is raised.
        /// </summary>
        public bool Focus() {
            // Unlike the phone runtime, this ignores IsEnabled and Visibility and always returns
            // true, so a disabled or collapsed control still takes the focus.
            RaiseGotFocus(new RoutedEventArgs());
            return true;
        }
    }

    public class ContentControl : Control {
        private object _content;

        public object Content {
            get { return _content; }
            set {
                _content = value;
                Adopt(value);
            }
        }

        internal override void AddChild(object child) {
            Content = child;
        }
    }

    public class UserControl : ContentControl {
    }

    public class Panel : FrameworkElement {
        public ChildCollection<UIElement> Children { get; }

        public Panel() {
            Children = new ChildCollection<UIElement>(this);
        }

        internal override void AddChild(object child) {
            Children.Add((UIElement)child);
        }
    }

    public class Grid : Panel {
    }

    public class StackPanel : Panel {
    }

    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class ScrollViewer : ContentControl {
        /// <summary>
        /// Disabled means the viewer does not scroll vertically.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Auto;
    }

    public class TextBlock : FrameworkElement {
        public string Text { get; set; }
    }

    public class RichTextBox : Control {
        public ChildCollection<Block> Blocks { get; }

        public RichTextBox() {
            Blocks = new ChildCollection<Block>(this);
        }

        internal override void AddChild(object child) {
            Blocks.Add((Block)child);
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Documents {
    using System.Windows.Controls;

    public class TextElement : DependencyObject {
    }

    public class Block : TextElement {
    }

    public class Inline : TextElement {
    }

    public class InlineCollection : ChildCollection<Inline> {
        internal InlineCollection(DependencyObject owner) : base(owner) {
        }

        /// <summary>
        /// Adds the text as a run.
        /// </summary>
        public void Add(string text) {
            Add(new Run { Text = text });
        }
    }

    public class Paragraph : Block {
        public InlineCollection Inlines { get; }

        public Paragraph() {
            Inlines = new InlineCollection(this);
        }

        internal override void AddChild(object child) {
            Inlines.Add((Inline)child);
        }
    }

    public class Run : Inline {
        public string Text { get; set; }
    }

    public class Hyperlink : Inline {
        public InlineCollection Inlines { get; }

        public event RoutedEventHandler Click;

        public Hyperlink() {
            Inlines = new InlineCollection(this);
        }

        internal override void AddChild(object child) {
            Inlines.Add((Inline)child);
        }

        /// <summary>
        /// A tap on the link.
        /// </summary>
        public void RaiseClick() {
            if (Click != null) {
                Click(this, new RoutedEventArgs());
            }
        }
    }
}
