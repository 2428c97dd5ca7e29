// Stands in for the phone: the part of the phone that starts apps and passes on taps. No part of the app.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LumiaStandbyScreen;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using Nokia.Analytics;
using Nokia.DeviceToolkit.WinPRT;
using StandbySettings;
using Windows.System;

namespace PhoneHost {
    /// <summary>
    /// The phone's display as text: the current page's visible named elements and an open message
    /// box, then what reached the device stand-ins since the last look.
    /// </summary>
    internal class Screen {
        private StandbyScreenSettings _settings = StandbyScreenDevice.Settings.Copy();
        private Dictionary<string, int> _registry = new Dictionary<string, int>(RegistryUtils.RegistryUtils.Values);
        private int _writes = StandbyScreenDevice.Writes.Count;
        private int _records = AnalyticsHandle.Records.Count;
        private int _uris = Launcher.LaunchedUris.Count;
        private bool _reboot = DeviceToolkitClient.RebootRequested;
        private string _tile = TileText();

        public void Print(bool inBackground) {
            if (inBackground) {
                Console.WriteLine("=== the app is in the background; back returns to it ===");
            } else {
                Console.WriteLine("=== " + App.RootFrame.CurrentSource + " ===");
                Print((DependencyObject)App.RootFrame.Content, "", true);
                MessageBoxRequest box = Guide.OpenMessageBox;
                if (box != null) {
                    Console.WriteLine("Message box \"" + box.Title + "\": " + box.Text);
                    for (int i = 0; i < box.Buttons.Count; i++) {
                        Console.WriteLine("    press " + i + ": " + box.Buttons[i]);
                    }
                }
            }
            PrintStandIns();
        }

        /// <summary>
        /// Prints what the app wrote, reported, launched or asked for since the last call.
        /// </summary>
        public void PrintStandIns() {
            List<string> lines = new List<string>();
            for (; _writes < StandbyScreenDevice.Writes.Count; _writes++) {
                StandbyScreenSettings written = StandbyScreenDevice.Writes[_writes];
                lines.Add("settings written: " + Difference(_settings, written));
                _settings = written;
            }
            foreach (KeyValuePair<string, int> value in RegistryUtils.RegistryUtils.Values) {
                int old;
                if (!_registry.TryGetValue(value.Key, out old) || old != value.Value) {
                    lines.Add("registry: " + value.Key + " = " + value.Value);
                }
            }
            _registry = new Dictionary<string, int>(RegistryUtils.RegistryUtils.Values);
            for (; _records < AnalyticsHandle.Records.Count; _records++) {
                lines.Add("analytics: " + AnalyticsHandle.Records[_records]);
            }
            for (; _uris < Launcher.LaunchedUris.Count; _uris++) {
                lines.Add("launched: " + Launcher.LaunchedUris[_uris]);
            }
            if (DeviceToolkitClient.RebootRequested && !_reboot) {
                lines.Add("restart requested");
                _reboot = true;
            }
            if (TileText() != _tile) {
                _tile = TileText();
                lines.Add("tile: " + _tile);
            }
            Console.WriteLine(lines.Count == 0 ? "--- nothing reached the stand-ins ---" : "--- reached the stand-ins ---");
            foreach (string line in lines) {
                Console.WriteLine("    " + line);
            }
        }

        /// <summary>
        /// Why the user cannot use the element: "hidden", "disabled", or null.
        /// </summary>
        internal static string Blocked(DependencyObject element) {
            string why = null;
            for (DependencyObject e = element; e != null; e = e.Parent) {
                if (e is UIElement && ((UIElement)e).Visibility == Visibility.Collapsed) {
                    return "hidden";
                }
                if (e is Control && !((Control)e).IsEnabled) {
                    why = "disabled";
                }
            }
            return why;
        }

        internal static T Find<T>(DependencyObject node) where T : DependencyObject {
            foreach (DependencyObject child in Children(node)) {
                T found = child as T ?? Find<T>(child);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        private static IEnumerable<DependencyObject> Children(DependencyObject node) {
            IEnumerable children = node is ContentControl ? new[] { ((ContentControl)node).Content }
                : node is Panel ? ((Panel)node).Children
                : node is RichTextBox ? ((RichTextBox)node).Blocks
                : node is Paragraph ? ((Paragraph)node).Inlines
                : node is Hyperlink ? ((Hyperlink)node).Inlines
                : null;
            return children == null ? Enumerable.Empty<DependencyObject>() : children.OfType<DependencyObject>();
        }

        /// <summary>
        /// One line per visible element that shows something; a named user control's parts are
        /// indented under its name.
        /// </summary>
        private static void Print(DependencyObject node, string indent, bool enabled) {
            if (node is UIElement && ((UIElement)node).Visibility == Visibility.Collapsed) {
                return;
            }
            Control control = node as Control;
            enabled &= control == null || control.IsEnabled;
            string shown = Describe(node);
            if (shown != null) {
                Console.WriteLine(indent + shown + (control != null && !enabled ? " (disabled)" : ""));
            }
            if (node is UserControl && !(node is PhoneApplicationPage) && node.Name != null) {
                indent += "    ";
            }
            if (!(node is RichTextBox)) {
                foreach (DependencyObject child in Children(node)) {
                    Print(child, indent, enabled);
                }
            }
        }

        /// <summary>
        /// Only text blocks that hold text, and named toggles, pickers, time pickers, rich text
        /// boxes and user controls, give a line; other elements, such as images, buttons or unnamed
        /// controls, are passed over, though the phone draws them.
        /// </summary>
        private static string Describe(DependencyObject node) {
            string name = node.Name;
            TextBlock text = node as TextBlock;
            if (text != null) {
                return string.IsNullOrEmpty(text.Text) ? null : "text" + (name == null ? "" : " " + name) + ": " + text.Text;
            }
            if (name == null) {
                return null;
            }
            if (node is ToggleSwitch) {
                return "toggle " + name + ": " + ((ToggleSwitch)node).Header + ": " + (((ToggleSwitch)node).IsChecked == true ? "On" : "Off");
            }
            if (node is ListPicker) {
                ListPicker picker = (ListPicker)node;
                return "picker " + name + ": " + string.Join(", ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? "[" + i + " " + item + "]" : i + " " + item));
            }
            if (node is TimePicker) {
                DateTime? value = ((TimePicker)node).Value;
                // The time is always printed as 24-hour HH:mm, while the phone's time picker shows
                // it in the phone's own time format.
                return "time " + name + ": " + (value.HasValue ? value.Value.ToString("HH:mm") : "none");
            }
            if (node is RichTextBox) {
                return "rich text " + name + ": " + string.Join(" / ", ((RichTextBox)node).Blocks.OfType<Paragraph>().Select(p => Text(p.Inlines)));
            }
            if (node is UserControl) {
                return "control " + name;
            }
            return null;
        }

        /// <summary>
        /// The runs' text, with each link as [link: NAME "text"].
        /// </summary>
        private static string Text(IEnumerable<Inline> inlines) {
            StringBuilder text = new StringBuilder();
            foreach (Inline inline in inlines) {
                if (inline is Run) {
                    text.Append(((Run)inline).Text);
                } else if (inline is Hyperlink) {
                    text.Append("[link: " + inline.Name + " \"" + Text(((Hyperlink)inline).Inlines) + "\"]");
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The settings fields that differ, such as "Mode Timeout -> AlwaysOn".
        /// </summary>
        private static string Difference(StandbyScreenSettings before, StandbyScreenSettings after) {
            List<string> changes = new List<string>();
            foreach (PropertyInfo property in typeof(StandbyScreenSettings).GetProperties()) {
                object old = Show(property, property.GetValue(before));
                object now = Show(property, property.GetValue(after));
                if (!Equals(old, now)) {
                    changes.Add(property.Name + " " + old + " -> " + now);
                }
            }
            return changes.Count == 0 ? "no field changed" : string.Join("; ", changes);
        }

        private static object Show(PropertyInfo property, object value) {
            return property.Name == "DrawElements" ? "(" + (StandbyScreenElements)(int)value + ")" : value ?? "none";
        }

        private static string TileText() {
            FlipTileData data = ShellTile.ActiveTiles[0].Data as FlipTileData;
            return data == null ? null : data.BackContent;
        }
    }
}
