// Stand-in for the phone runtime (System.Windows.Navigation); no part of the app.
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation {
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs {
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }

        public NavigationEventArgs(Uri uri, NavigationMode navigationMode) {
            Uri = uri;
            NavigationMode = navigationMode;
        }
    }

    /// <summary>
    /// Unlike the phone runtime's, these args have no Cancel or Uri, so a handler cannot stop the
    /// navigation.
    /// </summary>
    public class NavigatingCancelEventArgs : EventArgs {
        public NavigationMode NavigationMode { get; }

        public NavigatingCancelEventArgs(NavigationMode navigationMode) {
            NavigationMode = navigationMode;
        }
    }

    /// <summary>
    /// A page's way to its frame.
    /// </summary>
    public class NavigationService {
        private readonly PhoneApplicationFrame _frame;

        internal NavigationService(PhoneApplicationFrame frame) {
            _frame = frame;
        }

        public bool Navigate(Uri source) {
            return _frame.Navigate(source);
        }
    }
}
