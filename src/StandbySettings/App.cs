using LumiaStandbyScreen;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.StandbySettings;
using Nokia.StandbySettings.Model;
using StandbySettings.L10n.Resx;
using System;
using System.Linq;
using System.Windows;

namespace StandbySettings {
    /// <summary>
    /// The application: its frame, the standby screen API that its pages share, the tile text, and
    /// the lifecycle that analytics follows.
    /// </summary>
    public class App : Application {
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Null until the main page creates it, and again if creating it failed.
        /// </summary>
        public static StandbyScreen StandbyScreenApi { get; set; }

        public App() {
            Resources["LocalizedStrings"] = new LocalizedStrings();

            PhoneApplicationService phoneApplicationService = new PhoneApplicationService();
            phoneApplicationService.Launching += (sender, e) => AppAnalytics.Instance.Start();
            phoneApplicationService.Activated += (sender, e) => AppAnalytics.Instance.Activate();
            phoneApplicationService.Deactivated += (sender, e) => AppAnalytics.Instance.Deactivate();
            phoneApplicationService.Closing += (sender, e) => AppAnalytics.Instance.Stop();

            RootFrame = new PhoneApplicationFrame();
            RootFrame.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
        }

        /// <summary>
        /// The app's tile names the current standby screen mode.
        /// </summary>
        public static void UpdateAppTileText(StandbyScreenSettings settings) {
            string text;
            switch (settings.Mode) {
                case StandbyScreenMode.Off:
                    text = AppResources.AppTileString1;
                    break;
                case StandbyScreenMode.Quick:
                    text = AppResources.AppTileString2;
                    break;
                case StandbyScreenMode.Timeout:
                    text = AppResources.AppTileString3;
                    break;
                default:
                    text = AppResources.AppTileString4;
                    break;
            }
            Logging.LogInfo("App.UpdateAppTileText(): " + text);
            ShellTile.ActiveTiles.First().Update(new FlipTileData { BackContent = text });
        }
    }
}
