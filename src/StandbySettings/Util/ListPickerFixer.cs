using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;

namespace StandbySettings.Util {
    /// <summary>
    /// Keeps the page from scrolling under a list picker that is open in place.
    /// </summary>
    public static class ListPickerFixer {
        /// <summary>
        /// While the picker is expanded, the scroll viewer that holds it does not scroll; when the
        /// picker closes, it scrolls again.
        /// </summary>
        public static void RectifyListPickerScrollViewerBehavior(ListPicker listPicker) {
            listPicker.ListPickerModeChanged += (sender, e) => {
                DependencyObject parent = listPicker.Parent;
                while (parent != null && !(parent is ScrollViewer)) {
                    parent = parent.Parent;
                }
                if (parent != null) {
                    ((ScrollViewer)parent).VerticalScrollBarVisibility = listPicker.ListPickerMode == ListPickerMode.Expanded ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
                }
            };
        }
    }
}
