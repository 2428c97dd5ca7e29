// Stands in for the phone: the part of the phone that starts apps and passes on taps. No part of the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Xml.Linq;
using LumiaStandbyScreen;
using MarketplaceUpdate;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using ScreenSizeSupport;
using StandbySettings;
using Windows.Phone.System.Power;
using Windows.System;

namespace PhoneHost {
    /// <summary>
    /// Sets the device up from an optional file, starts the app on its default page, shows the
    /// screen as text and passes typed taps to the app until it closes or the input ends.
    /// </summary>
    public static class Program {
        /// <summary>
        /// The first part of a device file name: a static class, or the instance that holds the state.
        /// </summary>
        private static readonly Dictionary<string, object> Roots = new Dictionary<string, object> {
            { "StandbyScreenDevice", typeof(StandbyScreenDevice) },
            { "PowerManager", typeof(PowerManager) },
            { "DisplayInformationEx", DisplayInformationEx.Default },
            { "ResolutionHelper", typeof(ServiceUpdater.ResolutionHelper) }
        };

        private static bool _inBackground;

        public static int Main(string[] args) {
            string error = args.Length > 0 ? LoadDeviceFile(args[0]) : null;
            if (error != null) {
                Console.WriteLine("error: " + error);
                return 1;
            }

            Environment.CurrentDirectory = AppContext.BaseDirectory;
            XElement task = XDocument.Load("WMAppManifest.xml").Descendants().First(e => e.Name.LocalName == "DefaultTask");
            Screen screen = new Screen();
            new App();
            Application.Current.Terminated += (sender, e) => End(screen, "The app ended itself.");
            PhoneApplicationService.Current.Closing += (sender, e) => End(screen, "The app closed.");
            PhoneApplicationService.Current.RaiseLaunching();
            App.RootFrame.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
            screen.Print(false);

            string line;
            while ((line = Console.ReadLine()) != null) {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) {
                    continue;
                }
                if (Console.IsInputRedirected) {
                    Console.WriteLine("> " + line.Trim());
                }
                if (words[0] == "quit") {
                    return 0;
                }
                int launched = Launcher.LaunchedUris.Count;
                string refusal = Run(words);
                if (refusal != null) {
                    Console.WriteLine(refusal);
                    continue;
                }
                if (Launcher.LaunchedUris.Count > launched) {
                    _inBackground = true;
                    // The app counts as in the background only when the command added a launched
                    // URI, and Deactivated is raised after the command has returned; on the phone
                    // the launched app takes the screen and the app is deactivated at that moment.
                    PhoneApplicationService.Current.RaiseDeactivated();
                }
                screen.Print(_inBackground);
            }
            return 0;
        }

        private static void End(Screen screen, string message) {
            screen.PrintStandIns();
            Console.WriteLine(message);
            // The whole host process ends here, so typed lines left after the app closes are never
            // read; on the phone the user would land on the screen they came from.
            Environment.Exit(0);
        }

        /// <summary>
        /// Carries out one typed command; returns why nothing happened, or null.
        /// </summary>
        private static string Run(string[] words) {
            string command = words[0];
            if (command == "back" && words.Length == 1) {
                if (_inBackground) {
                    _inBackground = false;
                    App.RootFrame.Reactivate();
                } else {
                    App.RootFrame.GoBack();
                }
                return null;
            }
            if (command == "press" && words.Length == 2) {
                int button;
                if (Guide.OpenMessageBox == null || !int.TryParse(words[1], out button) || button < 0 || button >= Guide.OpenMessageBox.Buttons.Count) {
                    return "No message box with a button " + words[1] + " is open.";
                }
                Guide.AnswerMessageBox(button);
                return null;
            }
            if (!(command == "tap" && words.Length == 2) && !((command == "pick" || command == "time") && words.Length == 3)) {
                return "Unknown command. Commands: tap NAME, pick NAME N, time NAME HH:MM, press N, back, quit.";
            }
            if (_inBackground) {
                return "The app is in the background; back returns to it.";
            }
            if (Guide.OpenMessageBox != null) {
                return "A message box is open; answer it with press N.";
            }

            string name = words[1];
            DependencyObject element = ((FrameworkElement)App.RootFrame.Content).FindName(name) as DependencyObject;
            if (element == null) {
                return "No element " + name + " on this page.";
            }
            DependencyObject target = command == "pick" ? element as ListPicker ?? Screen.Find<ListPicker>(element)
                : command == "time" ? element as TimePicker ?? Screen.Find<TimePicker>(element)
                : element is ToggleSwitch || element is Hyperlink ? element : null;
            if (target == null) {
                return name + " is not a " + (command == "tap" ? "toggle or link." : command == "pick" ? "picker." : "time picker.");
            }
            string blocked = Screen.Blocked(target);
            if (blocked != null) {
                return name + " is " + blocked + "; nothing changed.";
            }

            if (command == "tap") {
                if (target is ToggleSwitch) {
                    ((ToggleSwitch)target).IsChecked = ((ToggleSwitch)target).IsChecked != true;
                } else {
                    ((Hyperlink)target).RaiseClick();
                }
            } else if (command == "pick") {
                ListPicker picker = (ListPicker)target;
                int index;
                if (!int.TryParse(words[2], out index) || index < 0 || index >= picker.Items.Count) {
                    return name + " has no item " + words[2] + ".";
                }
                // The picker opens, takes the index and closes again within one command, with no
                // step in which the user can back out; on the phone, opening the list and choosing
                // an item are separate taps.
                picker.ListPickerMode = ListPickerMode.Expanded;
                picker.SelectedIndex = index;
                picker.ListPickerMode = ListPickerMode.Normal;
            } else {
                DateTime time;
                if (!DateTime.TryParseExact(words[2], "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)) {
                    return "Give the time as HH:MM.";
                }
                TimePicker picker = (TimePicker)target;
                picker.Focus();
                Console.WriteLine("Time picker page \"" + TimePickerPage.PageTitle + "\": " + words[2] +
                    " [" + TimePickerPage.DoneButtonText + "] [" + TimePickerPage.CancelButtonText + "]");
                // The value is set straight on the picker, and the picker page's title and button
                // texts are only printed; on the phone the picker opens a page of its own, and the
                // time changes only when the user confirms it there with the done button, while
                // cancel keeps the old value.
                picker.Value = DateTime.Today + time.TimeOfDay;
            }
            return null;
        }

        /// <summary>
        /// Sets device state from lines such as "StandbyScreenDevice.Settings.Mode=Off"; blank
        /// lines and # comments are skipped. Returns what went wrong, or null.
        /// </summary>
        private static string LoadDeviceFile(string path) {
            string line = path;
            try {
                foreach (string text in File.ReadAllLines(path)) {
                    line = text.Trim();
                    int equals = line.IndexOf('=');
                    if (line.Length > 0 && !line.StartsWith("#") &&
                        (equals < 0 || !Set(line.Substring(0, equals).Trim().Split('.'), line.Substring(equals + 1).Trim()))) {
                        return "unknown name in \"" + line + "\"";
                    }
                }
            } catch (Exception e) {
                return "cannot read \"" + line + "\": " + (e.InnerException ?? e).Message;
            }
            return null;
        }

        /// <summary>
        /// Follows the dotted fields or properties from a root and sets the last one; false when a
        /// name is unknown.
        /// </summary>
        private static bool Set(string[] parts, string text) {
            object target;
            if (parts.Length < 2 || !Roots.TryGetValue(parts[0], out target)) {
                return false;
            }
            for (int i = 1; i < parts.Length; i++) {
                object instance = target is Type ? null : target;
                Type type = instance == null ? (Type)target : instance.GetType();
                BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
                FieldInfo field = type.GetField(parts[i], flags);
                PropertyInfo property = type.GetProperty(parts[i], flags);
                if (field == null && property == null) {
                    return false;
                }
                if (i < parts.Length - 1) {
                    target = field != null ? field.GetValue(instance) : property.GetValue(instance);
                } else if (field != null) {
                    field.SetValue(instance, Parse(text, field.FieldType));
                } else {
                    property.SetValue(instance, Parse(text, property.PropertyType));
                }
            }
            return true;
        }

        /// <summary>
        /// Reads text as the type: string, enum, number, bool, anything with a static Parse(string),
        /// or an array of these separated by ','.
        /// </summary>
        private static object Parse(string text, Type type) {
            if (type.IsArray) {
                string[] items = text.Length == 0 ? new string[0] : text.Split(',');
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) {
                    array.SetValue(Parse(items[i].Trim(), type.GetElementType()), i);
                }
                return array;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) {
                return text;
            }
            if (type.IsEnum) {
                return Enum.Parse(type, text, true);
            }
            if (typeof(IConvertible).IsAssignableFrom(type)) {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, new[] { typeof(string) });
            if (parse == null) {
                throw new FormatException("cannot read a " + type.Name);
            }
            return parse.Invoke(null, new object[] { text });
        }
    }
}
