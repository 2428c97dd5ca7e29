// Stand-in for the phone runtime (Microsoft.Phone.Controls, Microsoft.Phone.Shell) and its
// toolkit controls; no part of the app. Plain properties and events, no layout or rendering.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls {
    public class PhoneApplicationPage : UserControl {
        public NavigationService NavigationService { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) {
        }
    }

    /// <summary>
    /// Shows one page at a time and keeps the pages that it left for GoBack().
    /// </summary>
    public class PhoneApplicationFrame : ContentControl {
        private readonly Stack<KeyValuePair<Uri, PhoneApplicationPage>> _backStack = new Stack<KeyValuePair<Uri, PhoneApplicationPage>>();

        public Uri CurrentSource { get; private set; }

        /// <summary>
        /// Creates the x:Class of the app's XAML at the path ("/Pages/X.xaml") and shows it.
        /// </summary>
        public bool Navigate(Uri source) {
            Assembly assembly = Application.Current.GetType().Assembly;
            XElement xaml = XamlLoader.Read(assembly, source.OriginalString);
            Type pageType = assembly.GetType((string)xaml.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")));
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(pageType);
            page.NavigationService = new NavigationService(this);

            PhoneApplicationPage previous = Content as PhoneApplicationPage;
            if (previous != null) {
                previous.OnNavigatingFrom(new NavigatingCancelEventArgs(NavigationMode.New));
                _backStack.Push(new KeyValuePair<Uri, PhoneApplicationPage>(CurrentSource, previous));
            }
            Show(source, page, NavigationMode.New);
            return true;
        }

        /// <summary>
        /// Returns to the earlier page; on the first page the app closes.
        /// </summary>
        public void GoBack() {
            ((PhoneApplicationPage)Content).OnNavigatingFrom(new NavigatingCancelEventArgs(NavigationMode.Back));
            if (_backStack.Count == 0) {
                PhoneApplicationService.Current.RaiseClosing();
                return;
            }
            KeyValuePair<Uri, PhoneApplicationPage> entry = _backStack.Pop();
            Show(entry.Key, entry.Value, NavigationMode.Back);
        }

        /// <summary>
        /// The app comes back from the background to the page it showed.
        /// </summary>
        public void Reactivate() {
            PhoneApplicationService.Current.RaiseActivated();
            ((PhoneApplicationPage)Content).OnNavigatedTo(new NavigationEventArgs(CurrentSource, NavigationMode.Back));
        }

        private void Show(Uri source, PhoneApplicationPage page, NavigationMode mode) {
            CurrentSource = source;
            Content = page;
            page.OnNavigatedTo(new NavigationEventArgs(source, mode));
        }
    }

    /// <summary>
    /// Setting IsChecked to a new value raises Checked or Unchecked; the same value raises nothing.
    /// </summary>
    public class ToggleSwitch : ContentControl {
        private bool? _isChecked = false;

        public object Header { get; set; }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        public bool? IsChecked {
            get { return _isChecked; }
            set {
                if (value == _isChecked) {
                    return;
                }
                _isChecked = value;
                RoutedEventHandler handler = value == true ? Checked : Unchecked;
                if (handler != null) {
                    handler(this, new RoutedEventArgs());
                }
            }
        }
    }

    /// <summary>
    /// Expanded is open in place, Full is open on a page of its own.
    /// </summary>
    public enum ListPickerMode { Normal, Expanded, Full }

    /// <summary>
    /// A new selected item raises SelectionChanged; a removed selected item clears the selection.
    /// </summary>
    public class ListPicker : Control {
        private int _selectedIndex = -1;
        private object _selectedItem;
        private ListPickerMode _listPickerMode;

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler ListPickerModeChanged;

        public ListPicker() {
            Items.CollectionChanged += (sender, e) => SelectedIndex = Items.IndexOf(_selectedItem);
        }

        public int SelectedIndex {
            get { return _selectedIndex; }
            set {
                object item = value >= 0 && value < Items.Count ? Items[value] : null;
                bool changed = !Equals(item, _selectedItem);
                _selectedIndex = item == null ? -1 : value;
                _selectedItem = item;
                if (changed && SelectionChanged != null) {
                    SelectionChanged(this, new SelectionChangedEventArgs());
                }
            }
        }

        public object SelectedItem {
            get { return _selectedItem; }
            set { SelectedIndex = Items.IndexOf(value); }
        }

        public ListPickerMode ListPickerMode {
            get { return _listPickerMode; }
            set {
                if (value != _listPickerMode) {
                    _listPickerMode = value;
                    if (ListPickerModeChanged != null) {
                        ListPickerModeChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
    }

    public class DateTimeValueChangedEventArgs : EventArgs {
        public DateTime? OldDateTime { get; }
        public DateTime? NewDateTime { get; }

        public DateTimeValueChangedEventArgs(DateTime? oldDateTime, DateTime? newDateTime) {
            OldDateTime = oldDateTime;
            NewDateTime = newDateTime;
        }
    }

    /// <summary>
    /// A new Value raises ValueChanged. Choosing the time happens on a TimePickerPage.
    /// </summary>
    public class TimePicker : Control {
        private DateTime? _value;

        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;

        public DateTime? Value {
            get { return _value; }
            set {
                DateTime? old = _value;
                _value = value;
                if (old != value && ValueChanged != null) {
                    ValueChanged(this, new DateTimeValueChangedEventArgs(old, value));
                }
            }
        }
    }

    /// <summary>
    /// The page that a time picker opens shows these texts.
    /// </summary>
    public class TimePickerPage {
        public static string PageTitle { get; set; }
        public static string DoneButtonText { get; set; }
        public static string CancelButtonText { get; set; }
    }
}

namespace Microsoft.Phone.Shell {
    /// <summary>
    /// The app's lifecycle; the phone (the host, or a test) raises each event.
    /// </summary>
    public class PhoneApplicationService {
        public static PhoneApplicationService Current { get; private set; }

        public event EventHandler Launching;
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler Closing;

        public PhoneApplicationService() {
            Current = this;
        }

        public void RaiseLaunching() {
            Raise(Launching);
        }

        public void RaiseActivated() {
            Raise(Activated);
        }

        public void RaiseDeactivated() {
            Raise(Deactivated);
        }

        public void RaiseClosing() {
            Raise(Closing);
        }

        private void Raise(EventHandler handler) {
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class ShellTileData {
    }

    public class FlipTileData : ShellTileData {
        public string BackContent { get; set; }
    }

    /// <summary>
    /// The app's tiles on the start screen; the first is the app's own.
    /// </summary>
    public class ShellTile {
        public static List<ShellTile> ActiveTiles { get; } = new List<ShellTile> { new ShellTile() };

        /// <summary>
        /// What the last Update wrote.
        /// </summary>
        public ShellTileData Data { get; private set; }

        public void Update(ShellTileData data) {
            Data = data;
        }
    }
}
