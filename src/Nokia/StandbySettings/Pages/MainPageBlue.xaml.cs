/*
 * Settings page for the standby (glance) screen service. On navigation it creates or reuses the
 * shared App.StandbyScreenApi and reads the standby and lock screen settings into two fields. It
 * runs a one-time service update check that can end in a reboot prompt, and only then fills the
 * pickers and toggles from the settings it read. Each user change edits the cached
 * _standbyScreenSettings object in place and writes the whole object back with
 * SetStandbyScreenSettings, so every handler relies on that object still holding what was read.
 * Feature queries on the API decide which controls appear, and leaving by Back navigation reports
 * changed controls to analytics.
 */
#region Using directives

using GlanceWinPRT;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using Nokia.DeviceToolkit.WinPRT;
using Nokia.StandbySettings.Controls;
using Nokia.StandbySettings.Model;
using Nokia.StandbySettings.Pages;
using RegistryUtils;
using StandbySettings;
using StandbySettings.L10n.Resx;
using StandbySettings.Util;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml;
using System.Xml.Linq;
using Windows.Phone.System.Power;
using Windows.System;

#endregion Using directives

namespace Nokia.StandbySettings.Pages
{
    // Partial class for main page XAML.
    public partial class MainPageBlue : PhoneApplicationPage
    {
        #region Constructors

        /// <summary>
        /// Wires the pickers and time controls only; no settings are read here. Values reach the
        /// controls later, in OnNavigatedTo, once the API is known to work.
        /// </summary>
        public MainPageBlue()
        {
            InitializeComponent();
            
            NightModeSelector.HeaderText = AppResources.NLGlance30NightModeTXT;
            // The handler is attached before OnNavigatedTo calls Initialize on this selector, so a
            // selection event raised during initialization reaches
            // NightModePicker_SelectionChanged. That handler writes only when a value actually
            // differs, which keeps such echoes from producing extra service writes.
            NightModeSelector.SelectionChanged += NightModePicker_SelectionChanged;

            ListPickerFixer.RectifyListPickerScrollViewerBehavior(this.NightModeSelector.MultiValue);
            ListPickerFixer.RectifyListPickerScrollViewerBehavior(this.StandbyScreenModeList.MultiValue);
            ListPickerFixer.RectifyListPickerScrollViewerBehavior(this.BackgroundImageConversionOptionsList.MultiValue);

            StandbyScreenModeList.HeaderText = AppResources.NLGlance30GlanceScreenText;
            // As with the night mode selector, this handler can see the initial selection;
            // GlanceModePicker_SelectionChanged returns early when the picked value equals the
            // stored mode.
            StandbyScreenModeList.SelectionChanged += GlanceModePicker_SelectionChanged;

            this.BackgroundImageConversionOptionsList.HeaderText = "";
            this.BackgroundImageConversionOptionsList.SelectionChanged += BackgroundImageConversionOptionsPicker_SelectionChanged;

            //Localize Timepicker controls
            TimePickerPage.DoneButtonText = AppResources.NLGlance30AppBarDoneTXT;
            TimePickerPage.CancelButtonText = AppResources.NLGlance30AppBarCancelTXT;

            //Start time
            this.StartTime.HeaderText = AppResources.NwwpDisplaytouchsettingsStartTimeText;
            // The Tag holds a TimeType so NightModeTime_ValueChanged, which both time controls
            // share, can tell whether the start or the end of the night window changed. Without it
            // the handler cannot tell which pair of hour and minute fields to update.
            this.StartTime.Tag = TimeType.DarkModeStart;
            // TimePickerPage.PageTitle is set through the type rather than through one control, so
            // both time controls share it; each sets it on focus so the picker page shows the
            // title of the control that opened it.
            this.StartTime.GotFocus += (object o, RoutedEventArgs e) =>
            {
                TimePickerPage.PageTitle = AppResources.NLGlance30StartTXT;
            };

            this.StartTime.ValueChanged += NightModeTime_ValueChanged;
            // The time value follows the root frame's flow direction, so in right-to-left layouts
            // it is laid out the same way as the rest of the page.
            this.StartTime.TimeValue.FlowDirection = App.RootFrame.FlowDirection;
                        
            //End time
            this.EndTime.HeaderText = AppResources.NwwpDisplaytouchsettingsEndTimeText;
            this.EndTime.Tag = TimeType.DarkModeEnd;
            this.EndTime.GotFocus += (object o, RoutedEventArgs e) =>
            {
                TimePickerPage.PageTitle = AppResources.NLGlance30EndTXT;
            };

            this.EndTime.ValueChanged += NightModeTime_ValueChanged;
            this.EndTime.TimeValue.FlowDirection = App.RootFrame.FlowDirection;
            
            // Runs after all controls are wired; it only touches the zoom containers and needs no
            // settings.
            this.ResizeElements();
        }
#endregion Constructors
        
#region Members
        /// <summary>
        /// Compared with _lockScreenSettings.BackgroundProvider. A match, like EMPTY_PROVIDER_GUID,
        /// counts as the photo case that shows the photo toggle and conversion list and hides the
        /// app graphic toggle.
        /// </summary>
        private static Guid PHOTO_PROVIDER_GUID     = new Guid("5B04B775-356B-4AA0-AAF8-6491FFEA5632");
        /// <summary>
        /// Compared against the lock screen background provider to mean that no provider is set.
        /// </summary>
        private static Guid EMPTY_PROVIDER_GUID     = Guid.Empty;

        private static string UPDATE_FAILED_SETTING_BASE = "ServiceUpdateFailed_";

        /// <summary>
        /// This key and value are read and rewritten on every visit by OnNavigatedTo, which forces
        /// the value to -1.
        /// </summary>
        private static string REGISTRY_KEY_GLANCE_PROVIDER    = @"Software\OEM\Nokia\GLANCEPROVIDER";
        private static string REGISTRY_VALUE_OBA_PROVIDER     = "OBAProvider";
        /// <summary>
        /// This key and value are forced to 1 by OnNavigatedTo when they read as anything else.
        /// </summary>
        private static string REGISTRY_KEY_OBAS               = @"Software\OEM\Nokia\OBAs";
        private static string REGISTRY_VALUE_DISABLE_PINBOARD_OBA = "DisableGlancePinBoardAppsAgent";

        /// <summary>
        /// These colours are fully opaque with a single channel at full strength.
        /// InitializeNightMode matches the stored NightModeCustomColor against them by exact ARGB
        /// equality, and NightModePicker_SelectionChanged writes them back. A stored colour that
        /// matches none of them falls through to the default item.
        /// </summary>
        private static readonly System.Windows.Media.Color COLOR_NIGHT_MODE_RED   = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
        private static readonly System.Windows.Media.Color COLOR_NIGHT_MODE_GREEN = System.Windows.Media.Color.FromArgb(255, 0, 255, 0);
        private static readonly System.Windows.Media.Color COLOR_NIGHT_MODE_BLUE  = System.Windows.Media.Color.FromArgb(255, 0, 0, 255);
        
        /// <summary>
        /// Static, so it is shared by every instance of this page. It is set to true just before
        /// each message box and cleared by OnNavigatingFrom. The do-while loops around the dialogs
        /// show them again when navigation away happened while they were open, because the flag is
        /// then false when the await returns.
        /// </summary>
        private static bool _showingDialog = false;

        /// <summary>
        /// Filled by GetStandbyScreenSettings in OnNavigatedTo and written back whole by every
        /// handler. A handler that changes one field sends all the others as they stand here, so
        /// this object must not be replaced or partly reset between reads and writes.
        /// </summary>
        private LumiaStandbyScreen.StandbyScreenSettings _standbyScreenSettings = new LumiaStandbyScreen.StandbyScreenSettings();

        /// <summary>
        /// Filled by GetLockScreenSettings only when the LockScreenSettings feature is supported.
        /// Otherwise it keeps its default-constructed values, which the visibility checks then
        /// compare against.
        /// </summary>
        private LumiaStandbyScreen.LockScreenSettings _lockScreenSettings = new LumiaStandbyScreen.LockScreenSettings();

        /// <summary>
        /// Each _initial field records a toggle's state when its control is initialized.
        /// OnNavigatingFrom reports to analytics only the toggles whose current state differs from
        /// that snapshot.
        /// </summary>
        private bool _initialDateMode;

        private bool _initialBackgroundPhotoMode;

        private bool _initialLockInfoStatusMode;

        private bool _initialBottomIndicatorsMode;

        private bool _initialAppGraphicMode;

        private bool _initialAlwaysOnChargingMode;

        /// <summary>
        /// Stored in the Tag of StartTime and EndTime; read back in NightModeTime_ValueChanged
        /// through a nullable cast.
        /// </summary>
        protected enum TimeType { DarkModeStart, DarkModeEnd };

        /// <summary>
        /// Per instance. Picker lists, time controls and the night mode selection are built only on
        /// the first successful visit. Toggle controls are refreshed on every visit, so a new page
        /// instance builds everything again.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Stays false if the API could not be created or if reading its settings failed. While it
        /// is false, no controls are initialized.
        /// </summary>
        private bool _initSucceeded = false;

        /// <summary>
        /// Passed together with the current application GUID to the StandbyScreen constructor when
        /// OnNavigatedTo creates App.StandbyScreenApi.
        /// </summary>
        private const string API_AUTHENTICATION_TOKEN = "API_AUTHENTICATION_TOKEN_PLACEHOLDER";

        /// <summary>
        /// Makes HandleServiceMarketplaceUpdates run its check at most once per page instance, even
        /// when OnNavigatedTo runs again after returning from another page.
        /// </summary>
        private bool _updatesChecked = false;

        /// <summary>
        /// The picker values for night mode. Off means disabled. Red, Green and Blue also set a
        /// colour, and Hide switches the screen off. Scheduled is the one item beside Off where the
        /// service has no colours.
        /// </summary>
        private enum AppNightMode { Off, Scheduled, ScheduledRed, ScheduledGreen, ScheduledBlue, ScheduledHide };
        /// <summary>
        /// Updated is true when the service updater reported an applied update. WillReboot is true
        /// only when the user picked the restart button and a reboot was requested. OnNavigatedTo
        /// stops when WillReboot is set.
        /// </summary>
        private struct MarketplaceUpdateResult
        {
            public bool Updated { get; set; }
            public bool WillReboot { get; set; }
        }

        #endregion Members

        #region Methods

        public System.Version GetServiceVersionFromService()
        {
            // query for installed GlanceScreenService version
            string version;
            if (App.StandbyScreenApi != null)
            {
                App.StandbyScreenApi.GetServiceVersion(out version);
                if (!String.IsNullOrWhiteSpace(version))
                {
                    string[] versionParts = System.Text.RegularExpressions.Regex.Split(version, @"\.|\,");
                    if (versionParts.Length == 4)
                    {
                        return new System.Version(versionParts[0] + "." + versionParts[1] + "." + versionParts[2] + "." + versionParts[3]);
                    }
                }
            }

            // fallback initial version 1.0.0.0 equal to a device without the component
            return new System.Version(1, 0, 0, 0);
        }

        /// <summary>
        /// Reads the Version attribute of the first App element in the package manifest. The "3.5"
        /// default remains only when the reader is not left on a start element; a missing attribute
        /// makes GetAttribute return null.
        /// </summary>
        public string GetAppVersion()
        {
            // fallback to 3.5 if we are unable to get the version from the manifest
            string appVersion = "3.5";
            XDocument appManifest = XDocument.Load("WMAppManifest.xml");
            if (appManifest != null)
            {
                using (XmlReader rdr = appManifest.CreateReader())
                {
                    rdr.ReadToDescendant("App");
                    if (rdr.IsStartElement())
                    {
                        appVersion = rdr.GetAttribute("Version");
                    }
                }
            }
            return appVersion;
        }

        /// <summary>
        /// Only collapses the scroll viewer. Handlers stay attached and the cached settings stay as
        /// they are; nothing here sets the viewer visible again.
        /// </summary>
        private void DisableControls()
        {
            Logging.LogInfo("MainPage.DisableControls(): disabling setting controls.");
            GlanceScrollViewer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the settings and asks the user to restart or wait. The restart choice requests a
        /// system reboot through the device toolkit and shows the reboot page. The later choice
        /// terminates the app. Returns true only on the restart path; if the toolkit cannot be
        /// created, the failure is logged and false is returned.
        /// </summary>
        private async Task<bool> ShowRebootPrompt()
        {
            // disable all controls, since changing any other settings is now meaningless
            DisableControls();

            bool rebootDevice = false;

            // open a dialog asking the user if we should reboot the phone now or later
            DeviceToolkitClient deviceToolkit;
            try
            {
                deviceToolkit = new DeviceToolkitClient();

                using (deviceToolkit)
                {
                    int? response = default(int?);
                    // Repeats only when OnNavigatingFrom cleared _showingDialog while the message
                    // box was awaited, so the question is asked again after returning to the page.
                    do
                    {
                        _showingDialog = true;
                        response = await AppResources.NwwpDisplaytouchsettingsRestartTitle.ShowMessageBoxAsync(AppResources.NwwpDisplaytouchsettingsRestartInfo, new string[] { AppResources.NwwpDisplaytouchsettingRestartButton, AppResources.NwwpDisplaytouchsettingLaterButton }, MessageBoxIcon.Alert);
                    }
                    while (!_showingDialog);

                    // The answer is the index of the pressed button, so 0 is the restart button,
                    // the first entry in the array. A null answer, like index 1, takes the
                    // terminate path.
                    if (response != null && response == 0)
                    {
                        rebootDevice = true;

                        // The reboot is requested before navigating, so the reboot page appears
                        // while the device goes down.
                        deviceToolkit.SystemReboot();

                        // navigate to the reboot disclaimer page
                        NavigationService.Navigate(new Uri("/Pages/RebootPage.xaml", UriKind.Relative));
                    }
                    else
                    {
                        // close the app and wait for the next update to do reboot
                        App.Current.Terminate();
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when the toolkit cannot be created or used. The page stays collapsed
                // because DisableControls already ran, and false tells OnNavigatedTo to go on.
                Logging.LogError("MainPage.ShowRebootPrompt(): failed to instantiate device toolkit", e);
            }

            return rebootDevice;
        }

        /// <summary>
        /// Shows the install failure box with a single close button, repeating it in the same way
        /// as ShowRebootPrompt when navigation cleared _showingDialog during the await.
        /// </summary>
        private async void ShowServiceUpdateFailedDialog()
        {
            // show the service install failure dialog until the user has closed it
            do
            {
                _showingDialog = true;
                await AppResources.NwwpDisplaytouchsettingsServiceInstallFailedTitle.ShowMessageBoxAsync(AppResources.NLGlance30ServiceinstallFooterTXT, new string[] { AppResources.NwwpDisplaytouchsettingsCloseButton }, MessageBoxIcon.Error);
            }
            while (!_showingDialog);
        }

        /// <summary>
        /// Builds a resolution token for the device, hands it to the service updater as
        /// MYRESOLUTION, and on an applied update adjusts the stored settings and asks for a
        /// reboot. Any failure along the way sets keepGoing to false, which skips the later steps
        /// and returns a result with both flags false.
        /// </summary>
        private async Task<MarketplaceUpdateResult> HandleServiceMarketplaceUpdates()
        {
            MarketplaceUpdateResult result = new MarketplaceUpdateResult();

            bool keepGoing = true;
            result.Updated = false;
            result.WillReboot = false;

            if (!_updatesChecked)
            {
                // Set before any work is done, so a failure in the steps below is not retried on
                // this page instance.
                _updatesChecked = true;

                Dictionary<string, string> updateParams = new Dictionary<string, string>();
                string myResolution = "";

                try
                {
                    // Maps the platform resolution to the token the updater expects; for example
                    // HD720p gives "720p" and WQHD gives "fhd". A resolution not listed leaves the
                    // token empty, and it is still sent when keepGoing stays true.
                    switch (MarketplaceUpdate.ServiceUpdater.ResolutionHelper.CurrentResolution)
                    {
                        case MarketplaceUpdate.ServiceUpdater.Resolution.HD1080p:
                            myResolution = "fhd";
                            break;
                        case MarketplaceUpdate.ServiceUpdater.Resolution.HD720p:
                            myResolution = "720p";
                            break;
                        case MarketplaceUpdate.ServiceUpdater.Resolution.WVGA:
                            myResolution = "wvga";
                            break;
                        case MarketplaceUpdate.ServiceUpdater.Resolution.WVGA_HI:
                            myResolution = "wvga";
                            break;
                        case MarketplaceUpdate.ServiceUpdater.Resolution.WXGA:
                            myResolution = "wxga";
                            break;
                        case MarketplaceUpdate.ServiceUpdater.Resolution.WXGA_HI:
                            myResolution = "wvga";
                            break;
                        case MarketplaceUpdate.ServiceUpdater.Resolution.WQHD:
                            myResolution = "fhd";
                            break;
                    }
                }
                catch (Exception)
                {
                    // An exception while reading the current resolution stops the update check,
                    // and no update is requested.
                    Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): Unsupported device resolution");
                    keepGoing = false;
                }

                // When the service can report panel geometry, a small panel with 720 or 1080 pixel
                // width gets "_hi" appended to the token. If reading the geometry fails or returns
                // a bad size, the whole update check is abandoned.
                if (keepGoing && App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.GetDisplayProperties))
                {
                    // query for device window dimensions and DPI to assert hi-dpi devices
                    try
                    {
                        LumiaStandbyScreen.PanelProperties panelProperties = new LumiaStandbyScreen.PanelProperties();
                        LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.GetPanelProperties(ref panelProperties);
                        if (retCode == LumiaStandbyScreen.StandbyScreenReturnCode.Success && panelProperties.PanelHeightMm > 0 && panelProperties.PanelWidthMm > 0)
                        {
                            // Diagonal in millimetres divided by 25.4 gives inches. For a 62 x 110
                            // mm panel, sqrt(3844 + 12100) is about 126.3 mm, or about 4.97
                            // inches.
                            double sizeInInches = Math.Sqrt(Math.Pow(panelProperties.PanelWidthMm, 2) + Math.Pow(panelProperties.PanelHeightMm, 2)) / 2.54 / 10;
                            // Continuing that example, a 720-pixel-wide panel of 4.97 inches is
                            // under 5.8, so "720p" becomes "720p_hi". A 6-inch panel keeps the
                            // plain token.
                            if ((panelProperties.PanelWidthPixels == 720 || panelProperties.PanelWidthPixels == 1080) && sizeInInches < 5.8)
                            {
                                myResolution += "_hi";
                            }
                        }
                        else
                        {
                            Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): failed to get display panel properies, rc = " + retCode);
                            keepGoing = false;
                        }
                    }
                    catch (Exception e)
                    {
                        Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): failed to get display panel properties", e);
                        keepGoing = false;
                    }
                }

                if (keepGoing)
                {
                    // Added only on the keepGoing path, so the updater always receives the token
                    // built above.
                    updateParams.Add("MYRESOLUTION", myResolution);

                    try
                    {
                        // An exception here leaves Updated false, so no settings are changed and
                        // no reboot prompt is shown.
                        result.Updated = MarketplaceUpdate.ServiceUpdater.ProcessServiceUpdates(updateParams);
                    }
                    catch (Exception e)
                    {
                        Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): Failed to process Glance feature updates", e);
                        keepGoing = false;
                    }
                }

                if (result.Updated)
                {
                    // clear image remove flag if there's no category image set because
                    // the flag might remain set from Glance 2 where default was no background image.
                    // There's no question about the flag after the change, so force to image render from black text.
                    if (App.StandbyScreenApi.GetCurrentBackgroundGraphicProvider() == Guid.Empty && !App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.PhotoBackgroundDelayedSetting))
                    {
                        // Clears the GraphicsRemoved bit in the cached settings and writes the
                        // whole object, which turns the photo toggle's stored state off. This
                        // happens only when no background graphic provider is set and the service
                        // lacks the PhotoBackgroundDelayedSetting feature.
                        _standbyScreenSettings.DrawElements &= ~(int)LumiaStandbyScreen.StandbyScreenElements.GraphicsRemoved;
                        LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                        {
                            Logging.LogError("MainPage.HandleServiceMarketplaceUpdates(): Failed to disable background image, err = " + retCode);
                        }
                    }
                    Logging.LogInfo("MainPage.HandleServiceMarketplaceUpdates(): Glance feature updated.");

                    // show a popup to user asking to reboot or continue
                    App.UpdateAppTileText(_standbyScreenSettings);
                    // The tile text is refreshed first because a restart or termination follows.
                    // WillReboot reflects the user's choice in ShowRebootPrompt.
                    result.WillReboot = await ShowRebootPrompt();
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the page start-up in a fixed order: registry values, API creation, settings read,
        /// clean-up for old services, the update check, a version check against a pending update,
        /// the lock screen settings read, and control initialization. Each later step assumes the
        /// earlier ones ran. An early return after a reboot prompt leaves the controls
        /// uninitialized, and _initSucceeded gates every control step at the end.
        /// </summary>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            Logging.LogInfo("MainPage.OnNavigatedTo().");

            // log page view to analytics service
            AppAnalytics.Instance.CurrentScreen = "MainPage";

            // make sure no odd glance provider name is stored and take the defaulting back to
            // status provider instead of the previous debug value
            if (!RegistryUtils.RegistryUtils.CheckIfRegistryKeyExists(REGISTRY_KEY_GLANCE_PROVIDER, REGISTRY_VALUE_OBA_PROVIDER) ||
                RegistryUtils.RegistryUtils.GetRegistryValue(REGISTRY_KEY_GLANCE_PROVIDER, REGISTRY_VALUE_OBA_PROVIDER) != -1)
            {
                // Written only when the value is missing or not -1, so repeat visits do not write
                // the registry again.
                RegistryUtils.RegistryUtils.SetRegistryValue(REGISTRY_KEY_GLANCE_PROVIDER, REGISTRY_VALUE_OBA_PROVIDER, -1);
            }

            // Same pattern: written only when the value read is not already 1.
            if (RegistryUtils.RegistryUtils.GetRegistryValue(REGISTRY_KEY_OBAS, REGISTRY_VALUE_DISABLE_PINBOARD_OBA) != 1)
            {
                RegistryUtils.RegistryUtils.SetRegistryValue(REGISTRY_KEY_OBAS, REGISTRY_VALUE_DISABLE_PINBOARD_OBA, 1);
            }

            // The reason for the glance API initialization being very complex is that due to our unstable service installation,
            // we must make sure any possible initialization errors are handled gracefully, warning the user and
            // disabling the controls if initialization fails. Ultimately we should not allow configuring the
            // app if the API is not incorrectly initialized (or the service is not correctly installed, for that matter)
            if (App.StandbyScreenApi == null)
            {
                try
                {
                    // Created once and kept on App, so later visits and other pages reuse it. A
                    // failed attempt leaves it null, so the next visit tries again.
                    App.StandbyScreenApi = new LumiaStandbyScreen.StandbyScreen(LumiaStandbyScreen.StandbyScreen.GetCurrentApplicationGuid(), API_AUTHENTICATION_TOKEN);
                    _initSucceeded = true;
                    Logging.LogInfo("MainPage.OnNavigatedTo(): Glance API initialization succeeded");
                }
                catch (LumiaStandbyScreen.StandbyScreenIncompatibleVersionException ex)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): Glance version incompatible", ex);
                }
                catch (LumiaStandbyScreen.StandbyScreenNotAvailableException ex)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): Glance not available", ex);
                }
                catch (Exception ex)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): Glance API initialization failed", ex);
                }
            }
            else
            {
                // An existing API counts as a working one; the settings read below can still clear
                // this flag.
                _initSucceeded = true;
            }

            if (!_initSucceeded)
            {
                Logging.LogError("MainPage.OnNavigatedTo(): Glance API initialization failed, hiding controls");

                DisableControls();
            }
            else
            {
                // Starts as Success so a settings read that returns normally decides the outcome;
                // the exception path forces Failure.
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = LumiaStandbyScreen.StandbyScreenReturnCode.Success;

                try
                {
                    retCode = App.StandbyScreenApi.GetStandbyScreenSettings(ref _standbyScreenSettings);
                }
                catch (Exception ex)
                {
                    retCode = LumiaStandbyScreen.StandbyScreenReturnCode.Failure;
                    _initSucceeded = false;

                    Logging.LogError("MainPage.OnNavigatedTo(): retrieving Glance settings failed", ex);
                }

                // A non-success return code, like an exception, disables the controls and clears
                // _initSucceeded, so nothing is written from an object that was not read.
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    _initSucceeded = false;
                    Logging.LogError("MainPage.OnNavigatedTo(): retrieving Glance settings failed, disabling controls. Return code:" + retCode);

                    DisableControls();
                }

                try
                {
                    if (GetServiceVersionFromService() <= new System.Version(3, 0, 0, 94))
                    {
                        // clear the embedded glance background on page entry if
                        // background image support or auto-clear is missing
                        if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.GlanceBackgroundGraphic) &&
                            App.StandbyScreenApi.GetCurrentAppGraphicProvider() == LumiaStandbyScreen.StandbyScreen.GetCurrentApplicationGuid())
                        {
                            // Cleared only when this app is the current app graphic provider, so
                            // another app's graphic is left in place.
                            App.StandbyScreenApi.SetCurrentAppGraphicProvider(Guid.Empty);
                        }
                        
                        if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.SystemGraphic))
                        {
                            App.StandbyScreenApi.ClearSystemGraphic();
                        }

                        // Hiding the content options here is independent of the feature checks
                        // above; every service in this version range loses them.
                        this.ContentOptions.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception) { }

                // Check if there's new Glance feature for this device and update if so,
                // otherwise retrieved settings are valid
                var updateResult = await this.HandleServiceMarketplaceUpdates();
                // If there was an update, app process will end soon, so no need to continue operating the page
                if (updateResult.WillReboot)
                {
                    return;
                }
                else
                {
                    // Resets the return code so the lock screen read below starts clean.
                    // _initSucceeded keeps any failure from the standby settings read, so controls
                    // stay uninitialized after a failed read.
                    retCode = LumiaStandbyScreen.StandbyScreenReturnCode.Success;
                }

                try
                {
                    // The service version is read again because an applied update may have changed
                    // what is installed.
                    System.Version serviceVersion = GetServiceVersionFromService();

                    IList<MarketplaceUpdate.ServiceUpdater.ServiceUpdate> lastInstalledUpdates = MarketplaceUpdate.ServiceUpdater.GetAvailableServiceUpdates(null);
                    if (lastInstalledUpdates.Count > 0)
                    {
                        // Get version from first installed service update
                        System.Version currentUpdateVersion = MarketplaceUpdate.ServiceUpdater.GetCurrentServiceVersion(lastInstalledUpdates[0]);
                        // If new version is present, show reboot message.
                        if (currentUpdateVersion > serviceVersion)
                        {
                            App.UpdateAppTileText(_standbyScreenSettings);
                            await this.ShowRebootPrompt();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogError("MainPage.OnNavigatedTo(): retrieving Glance service version failed", ex);
                }

                // Without this feature, _lockScreenSettings keeps its default values and no read
                // failure can disable the page here.
                if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
                {
                    try
                    {
                        retCode = App.StandbyScreenApi.GetLockScreenSettings(ref _lockScreenSettings);
                    }
                    catch (Exception ex)
                    {
                        retCode = LumiaStandbyScreen.StandbyScreenReturnCode.Failure;
                        _initSucceeded = false;

                        Logging.LogError("MainPage.OnNavigatedTo(): retrieving Lock screen settings failed", ex);
                    }

                    if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                    {
                        _initSucceeded = false;
                        Logging.LogError("MainPage.OnNavigatedTo(): retrieving Lock screen settings failed, disabling controls. Return code:" + retCode);

                        DisableControls();
                    }
                }

                // Reached with _initSucceeded true only when the API exists, both settings reads
                // succeeded, and no reboot prompt ended the method.
                if (_initSucceeded)
                {
                    // The night mode selector must be filled by InitializeNightModeControl before
                    // InitializeNightMode picks an item by value or index. InitializeStandby runs
                    // before InitializeAlwaysOnCharging, so the latter settles the
                    // always-on-charging panel visibility.
                    if (!_isInitialized)
                    {
                        Logging.LogInfo("MainPage.OnNavigatedTo(): starting control initialization.");

                        // set up lists that are static across sessions
                        InitializeNightModeControl();
                        InitializeGlanceMode();
                        InitializeLockScreenSettingsLaunchParagraph();

                        InitializeDate();
                        InitializeStandby();

                        InitializeBackgroundAppLaunchParagraph();
                        InitializeAlwaysOnCharging();
                        InitializeNightMode();

                        _isInitialized = true;
                    }

                    // react to control toggles based on current state
                    InitializeBackgroundSync();
                    InitializeLockInfoStatus();
                    InitializeBottomIndicators();
                    InitializeAppGraphic();
                }
            }
        }

        /// <summary>
        /// Clears _showingDialog for any navigation away, so a dialog loop that is still awaiting
        /// will reopen its box when control returns. Analytics are collected only for Back
        /// navigation, that is, when the user leaves the page for good.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            Logging.LogInfo("MainPage.OnNavigatingFrom().");

            // Reset before anything else, whatever the navigation mode.
            _showingDialog = false;

            if (e.NavigationMode == NavigationMode.Back)
            {
                Logging.LogInfo("MainPage.OnNavigatingFrom(): logging analytics events.");

                List<string> changes = new List<string>();
                // Each picker appends its own formatted change entry when its selection differs
                // from its initial value.
                StandbyScreenModeList.GetChanges(AppAnalytics.NAC_EVENT_FORMAT, changes);
                NightModeSelector.GetChanges(AppAnalytics.NAC_EVENT_FORMAT, changes);

                // Photo settings are reported only where the service and that feature exist;
                // otherwise the controls were never initialized.
                if (App.StandbyScreenApi != null && App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.PhotoBackgroundDelayedSetting))
                {
                    BackgroundImageConversionOptionsList.GetChanges(AppAnalytics.NAC_EVENT_FORMAT, changes);
                    // The photo toggle's state is compared with the value captured in
                    // InitializeBackgroundSync on the last visit.
                    if (OptionBackgroundPhoto.IsChecked != _initialBackgroundPhotoMode)
                    {
                        changes.Add(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "BackgroundPhotoMode", OptionBackgroundPhoto.IsChecked.Value ? "1" : "0"));
                    }
                }

                // Each toggle below adds an entry only when it differs from its snapshot. The
                // value is "1" for on and "0" for off, formatted with the same event format as the
                // picker changes.
                if (AlwaysOnCharging.IsChecked != _initialAlwaysOnChargingMode)
                {
                    changes.Add(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "AlwaysOnChargingMode", AlwaysOnCharging.IsChecked.Value ? "1" : "0"));
                }

                if (OptionDate.IsChecked != _initialDateMode)
                {
                    changes.Add(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "DateMode", OptionDate.IsChecked.Value ? "1" : "0"));
                }

                if (OptionLockInfoStatus.IsChecked != _initialLockInfoStatusMode)
                {
                    changes.Add(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "AppStatusMode", OptionLockInfoStatus.IsChecked.Value ? "1" : "0"));
                }

                if (BottomIndicatorsStatus.IsChecked != _initialBottomIndicatorsMode)
                {
                    changes.Add(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "QuickStatusMode", BottomIndicatorsStatus.IsChecked.Value ? "1" : "0"));
                }

                if (OptionAppGraphic.IsChecked != _initialAppGraphicMode)
                {
                    changes.Add(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "BackgroundAppMode", OptionAppGraphic.IsChecked.Value ? "1" : "0"));
                }

                // Whenever the app graphic toggle is on, the current provider GUID is reported,
                // whether or not the toggle changed.
                if (OptionAppGraphic.IsChecked.Value)
                {
                    Guid appGraphicProvider = App.StandbyScreenApi.GetCurrentAppGraphicProvider();
                    changes.Add(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "CurrentAppGraphicProvider", appGraphicProvider));
                }

                AppAnalytics analytics = AppAnalytics.Instance;
                if (analytics != null)
                {
                    // The batch goes out only when at least one change was found; the time
                    // controls are reported separately below.
                    if (changes.Count > 0)
                    {
                        analytics.ReportEvents(changes);
                    }

                    // Each time control reports its own state name only when it has changed since
                    // initialization.
                    if (StartTime.HasChanged())
                    {
                        analytics.ReportEvent("StartTime", "StartTime", StartTime.StateName());
                    }

                    if (EndTime.HasChanged())
                    {
                        analytics.ReportEvent("EndTime", "EndTime", EndTime.StateName());
                    }
                }
            }
        }

        /// <summary>
        /// Item values are StandbyScreenMode values cast to int, so InitializeStandby can select
        /// the stored mode with InitItemValue = (int)Mode, and GlanceModePicker_SelectionChanged
        /// casts a value straight back to a mode.
        /// </summary>
        private void InitializeGlanceMode()
        {
            Logging.LogInfo("MainPage.InitializeGlanceMode().");

            // Cleared first so a repeated call does not duplicate the four items.
            StandbyScreenModeList.Items.Clear();

            StandbyScreenModeList.Items.Add(new MultiValueItem("Off", AppResources.NwwpDisplaytouchsettingsStandbyScreenOffText, (int)LumiaStandbyScreen.StandbyScreenMode.Off, ""));
            StandbyScreenModeList.Items.Add(new MultiValueItem("Quick", AppResources.NwwpDisplaytouchsettingsStandbyScreenQuickText, (int)LumiaStandbyScreen.StandbyScreenMode.Quick, AppResources.NLGlanceScreen));

            StandbyScreenModeList.Items.Add(new MultiValueItem("Timeout", AppResources.NwwpDisplaytouchsettingsStandbyScreenOnText, (int)LumiaStandbyScreen.StandbyScreenMode.Timeout, AppResources.NwwpDisplaytouchsettingsIntervalFooterTXT));
            StandbyScreenModeList.Items.Add(new MultiValueItem("AlwaysOn", AppResources.NLGlance30SettingsAlwaysonTXT, (int)LumiaStandbyScreen.StandbyScreenMode.AlwaysOn, AppResources.NwwpDisplaytouchsettingsAlwaysonFooterTXT));
        }

        /// <summary>
        /// Shows the date toggle only when the service supports the date setting, and sets it from
        /// the DateEnabled bit of DrawElements.
        /// </summary>
        private void InitializeDate()
        {
            Logging.LogInfo("MainPage.InitializeDate().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.DateSetting))
            {
                Logging.LogInfo("MainPage.InitializeDate(): feature enabled.");

                // Any nonzero result of the mask counts as on, so only the DateEnabled bit decides
                // the state.
                _initialDateMode = ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.DateEnabled) > 0);
                OptionDate.Visibility = Visibility.Visible;
                // The content label follows the checked state, and Date_Checked and Date_Unchecked
                // keep it in step afterwards.
                OptionDate.IsChecked = _initialDateMode;

                if (OptionDate.IsChecked == true)
                {
                    OptionDate.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    OptionDate.Content = AppResources.NLGlance30ExceptionsOff;
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeDate(): feature disabled, hiding control.");

                OptionDate.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Recomputes the photo toggle, the empty wallpaper hint, the battery-saver note and the
        /// conversion list from the lock screen background provider, the current background graphic
        /// provider, the power saving mode and the toggle's own state. It does nothing unless both
        /// the delayed photo and the lock screen features are supported. It runs after every photo
        /// toggle change and after each glance mode change.
        /// </summary>
        private void UpdateBackgroundPhotoControlsVisibility()
        {
            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.PhotoBackgroundDelayedSetting) &&
                App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                Guid currentBackgroundGraphicProvider = App.StandbyScreenApi.GetCurrentBackgroundGraphicProvider();
                // show always if photo background is set as Background image
                // show always if no background is set as Background image
				// show only if no category image provider is set (default provider value or current background graphic provider
                OptionBackgroundPhoto.Visibility = (_lockScreenSettings.BackgroundProvider == PHOTO_PROVIDER_GUID || _lockScreenSettings.BackgroundProvider == EMPTY_PROVIDER_GUID || currentBackgroundGraphicProvider != Guid.Empty) ? Visibility.Visible : Visibility.Collapsed;

                //Get PowerMode settings to show/hide the Wallpaper photo settings when powermode is ON.
                bool allowChangingBackgroundLockScreen = false;
                // With battery saver on, the photo toggle is disabled and the battery note takes
                // the toggle's visibility, so the note appears only where the toggle itself would
                // show.
                if (PowerManager.PowerSavingMode == Windows.Phone.System.Power.PowerSavingMode.On)
                {
                    //hide the time settings
                    this.BackgroundPhotoBatterySave.Visibility = OptionBackgroundPhoto.Visibility;
                    OptionBackgroundPhoto.IsEnabled = false;
                    WallpaperEmptyText.Visibility = Visibility.Collapsed;
                    BackgroundImageConversionOptionsList.Visibility = Visibility.Collapsed;

                }
                else
                {
                    // Outside battery saver, the toggle is enabled unless the hint below applies.
                    this.BackgroundPhotoBatterySave.Visibility = Visibility.Collapsed;
                    OptionBackgroundPhoto.IsEnabled = true;

                    //toggle visibility of the "no background set" text
                    if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.BackgroundInfoSetting) && String.IsNullOrWhiteSpace(_lockScreenSettings.BackgroundPath) &&
                        OptionBackgroundPhoto.Visibility == Visibility.Visible && currentBackgroundGraphicProvider == Guid.Empty)
                    {
                        // This case needs the background info feature, a blank background path, a
                        // visible toggle and no background graphic provider. The hint is then
                        // shown and the toggle locked, since there is no wallpaper to show.
                        WallpaperEmptyText.Visibility = Visibility.Visible;
                        OptionBackgroundPhoto.IsEnabled = false;
                        allowChangingBackgroundLockScreen = false;
                    }
                    else
                    {
                        // With allowChangingBackgroundLockScreen true, the conversion list shows
                        // only when the toggle is checked, the provider is the photo or empty
                        // GUID, and no background graphic provider is set. For example, a checked
                        // toggle with the photo provider, a non-blank path and no graphic provider
                        // shows the list. The same setup with a graphic provider set hides it.
                        WallpaperEmptyText.Visibility = Visibility.Collapsed;
                        OptionBackgroundPhoto.IsEnabled = true;
                        allowChangingBackgroundLockScreen = true;
                    }

                    //only show conversion options if background photo is enabled
                    BackgroundImageConversionOptionsList.Visibility = (OptionBackgroundPhoto.IsChecked.Value && allowChangingBackgroundLockScreen && (_lockScreenSettings.BackgroundProvider == PHOTO_PROVIDER_GUID || _lockScreenSettings.BackgroundProvider == EMPTY_PROVIDER_GUID) && currentBackgroundGraphicProvider == Guid.Empty) ? Visibility.Visible : Visibility.Collapsed;
                }

                // The info text depends on the toggle visibility settled above, so it is refreshed
                // last.
                UpdateNightModeInfoText();
            }
        }

        /// <summary>
        /// Off is always the first item. The colour and hide items are added only when the service
        /// supports them, and Scheduled only when it has no colours, so the item count and
        /// positions vary by device.
        /// </summary>
        private void InitializeNightModeControl()
        {
            Logging.LogInfo("MainPage.InitializeNightModeControl().");

            NightModeSelector.Items.Clear();

            // Values are AppNightMode members cast to int. InitializeNightMode and
            // NightModePicker_SelectionChanged compare item values, except for the index fallbacks
            // in InitializeNightMode, which rely on this order.
            NightModeSelector.Items.Add(new MultiValueItem("Off", AppResources.NLGlance30NightoModeOff, (int)AppNightMode.Off, ""));

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeColors))
            {
                Logging.LogInfo("MainPage.InitializeNightModeControl(): Night mode color feature enabled, adding items.");
                NightModeSelector.Items.Add(new MultiValueItem("SetTimeRed",  AppResources.NwwpDisplaytouchsettingsNightModeRedText,  (int)AppNightMode.ScheduledRed,  AppResources.NLGlance30DimstheglanceTXT));
                NightModeSelector.Items.Add(new MultiValueItem("SetTimeGreen", AppResources.NLGlance30NightmodeGreenTXT, (int)AppNightMode.ScheduledGreen, AppResources.NLGlance30DimstheglanceTXT));
                NightModeSelector.Items.Add(new MultiValueItem("SetTimeBlue", AppResources.NLGlance30NightmodeBlueTXT, (int)AppNightMode.ScheduledBlue, AppResources.NLGlance30DimstheglanceTXT));

                if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeHide))
                {
                    NightModeSelector.Items.Add(new MultiValueItem("SetHide", AppResources.NwwpDisplaytouchsettingsHideGlanceScreenText, (int)AppNightMode.ScheduledHide, AppResources.NLGlance30NightmodeHideFooterTXT)); 
                }
            }
            else
            {
                // Without colour support, the list is just Off and Scheduled, so index 1 is always
                // Scheduled.
                NightModeSelector.Items.Add(new MultiValueItem("SetTime", AppResources.NLGlance30OnButttonText, (int)AppNightMode.Scheduled, ""));
            }
        }

        /// <summary>
        /// Forces the clock and status graphic elements on, selects the stored mode in the mode
        /// picker, and sets the panel visibility for that mode. It finishes by refreshing the app
        /// tile. OnNavigatedTo calls it in the one-time block, after InitializeGlanceMode has
        /// filled the mode list.
        /// </summary>
        private void InitializeStandby()
        {
            try
            {
                // Ensure that clock and status icons (after update, this will also switch updates indicator) are on
                int requiredEnabled = (int)LumiaStandbyScreen.StandbyScreenElements.DigitalTimeEnabled | (int)LumiaStandbyScreen.StandbyScreenElements.StatusGraphicEnabled;
                // Both bits must be set. If DrawElements has only the time bit, the AND leaves
                // less than requiredEnabled, so both are ORed in and the whole settings object is
                // written. Write errors and exceptions are only logged.
                if ((_standbyScreenSettings.DrawElements & requiredEnabled) != requiredEnabled)
                {
                    _standbyScreenSettings.DrawElements |= requiredEnabled;
                    LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                    if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                    {
                        Logging.LogError("MainPage.InitializeStandby(): Failed to force clock and top indicators on, err = " + retCode);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogError("MainPage.InitializeStandby(): Failed to force clock and top indicators on", ex);
            }

            // Initialize Glance settings
            Logging.LogInfo("MainPage.InitializeStandby(): Initializing glance mode list.");
            // Selects the item whose value equals the stored mode, which works because
            // InitializeGlanceMode stores mode values in the items.
            StandbyScreenModeList.InitItemValue = (int)_standbyScreenSettings.Mode;
            StandbyScreenModeList.Initialize();

            // Mode Off hides the content and charging panels. The other modes show content, and
            // the night window panel follows the stored night mode.
            if (_standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Off)
            {
                ContentSettingsPanel.Visibility = Visibility.Collapsed;
                AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // In always-on mode the charging option is hidden. Otherwise the panel is shown
                // when the feature is supported and left as it is when not;
                // InitializeAlwaysOnCharging, which runs later, settles it.
                if (_standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.AlwaysOn)
                {
                    this.AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
                }
                else if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.AlwaysOnCharging))
                {
                    AlwaysOnChargingPanel.Visibility = Visibility.Visible;
                }

                ContentSettingsPanel.Visibility = Visibility.Visible;
                if (_standbyScreenSettings.NightMode == LumiaStandbyScreen.NightMode.On)
                {
                    this.SetTimePanel.Visibility = Visibility.Visible;
                }
                else
                {
                    this.SetTimePanel.Visibility = Visibility.Collapsed;
                }

                // The night mode controls are enabled only here and only for modes other than Off.
                this.NightModeSelector.IsEnabled = true;
                this.StartTime.IsEnabled = true;
                this.EndTime.IsEnabled = true;
            }

            //Update tile according to current state.
            App.UpdateAppTileText(_standbyScreenSettings);
        }

        /// <summary>
        /// Sets the photo toggle from the GraphicsRemoved bit, then updates the dependent
        /// visibility and fills the conversion options list. An unsupported stored option is
        /// normalized to Color and written back. The link text and handler for the empty wallpaper
        /// hint are rebuilt. It runs on every visit, so each step here must tolerate being
        /// repeated.
        /// </summary>
        private void InitializeBackgroundSync()
        {
            Logging.LogInfo("MainPage.InitializeBackgroundSync().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.PhotoBackgroundDelayedSetting) &&
                App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                Logging.LogInfo("MainPage.InitializeBackgroundSync(): feature enabled.");

                // The photo toggle is checked exactly when the GraphicsRemoved bit is set;
                // BackgroundPhoto_Checked and BackgroundPhoto_Unchecked keep the bit and the
                // toggle in step.
                _initialBackgroundPhotoMode = ((_standbyScreenSettings.DrawElements & (int)(LumiaStandbyScreen.StandbyScreenElements.GraphicsRemoved)) != 0);
                OptionBackgroundPhoto.IsChecked = _initialBackgroundPhotoMode;
                if (OptionBackgroundPhoto.IsChecked == true)
                {
                    OptionBackgroundPhoto.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    OptionBackgroundPhoto.Content = AppResources.NLGlance30ExceptionsOff;
                }

                // updates the visibility for the image conversion options
                UpdateBackgroundPhotoControlsVisibility();

                BackgroundImageConversionOptionsList.Items.Clear();

                BackgroundImageConversionOptionsList.Items.Add(new MultiValueItem("Black and white", AppResources.NLGlanceScreenPhotoFilterBlackWhiteText, (int)LumiaStandbyScreen.LockScreenBackgroundConversionOptions.BlackAndWhite, ""));
                BackgroundImageConversionOptionsList.Items.Add(new MultiValueItem("Color", AppResources.NLGlanceScreenPhotoFilterColourText, (int)LumiaStandbyScreen.LockScreenBackgroundConversionOptions.Color, ""));
                
                // Black and white and Color are kept. AccentColor and any unknown stored value are
                // replaced by Color, written to the service, and then selected. For example, a
                // stored AccentColor becomes Color both in the service and in the picker.
                switch (_standbyScreenSettings.LockScreenBackgroundConversionOptions)
                {
                    case (int)LumiaStandbyScreen.LockScreenBackgroundConversionOptions.Color:
                    case (int)LumiaStandbyScreen.LockScreenBackgroundConversionOptions.BlackAndWhite:
                        this.BackgroundImageConversionOptionsList.InitItemValue = _standbyScreenSettings.LockScreenBackgroundConversionOptions;
                        break;
                    case (int)LumiaStandbyScreen.LockScreenBackgroundConversionOptions.AccentColor:
                    default:
                        // LockScreenBackgroundConversionOptions.AccentColor not supported, set Color
                        _standbyScreenSettings.LockScreenBackgroundConversionOptions = (int)LumiaStandbyScreen.LockScreenBackgroundConversionOptions.Color;
                        LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                        {
                            Logging.LogError("MainPage.InitializeBackgroundSync(): Failed to set standby screen settings, err = " + retCode);
                        }
                        this.BackgroundImageConversionOptionsList.InitItemValue = _standbyScreenSettings.LockScreenBackgroundConversionOptions;
                        break;
                }

                BackgroundImageConversionOptionsList.Initialize();

                //parse wallpaper not set string.
                string text = AppResources.NLGlanceScreenWallpaperNotSetText;
                string line1 = string.Empty;
                string line2 = string.Empty;
                string[] subStrings = null;
                // The pattern matches the literal text "{0}". "A {0} B" splits into "A " and " B",
                // and the link is placed between them. Text without the placeholder yields one
                // part, leaving the second line empty.
                subStrings = System.Text.RegularExpressions.Regex.Split(text, @"\{0}");
                if (subStrings.Length > 0)
                {
                    line1 = subStrings[0];
                }
                if (subStrings.Length > 1)
                {
                    line2 = subStrings[1];
                }
                WallpaperEmptyRun1.Text = line1;

                WallpaperEmptyLink.Inlines.Clear();
                WallpaperEmptyLink.Inlines.Add(AppResources.NLGlance30SelectCaptionLinkTXT);
                // This runs on every visit, so the handler is detached before it is attached again.
                WallpaperEmptyLink.Click -= LockscreenSettingsLinkClicked;
                WallpaperEmptyLink.Click += LockscreenSettingsLinkClicked;

                WallpaperEmptyRun2.Text = line2;

            }
            else
            {
                Logging.LogInfo("MainPage.InitializeBackgroundSync(): feature disabled.");
                OptionBackgroundPhoto.Visibility = Visibility.Collapsed;
                BackgroundImageConversionOptionsList.Visibility = Visibility.Collapsed;
                WallpaperEmptyText.Visibility = Visibility.Collapsed;
                BackgroundPhotoBatterySave.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the detailed status toggle when both features are supported and sets it from
        /// ShowDetailedAppStatus. The toggle stays enabled only when the lock screen has a detailed
        /// status app set, since switching it on has no effect without one.
        /// </summary>
        private void InitializeLockInfoStatus()
        {
            Logging.LogInfo("MainPage.InitializeLockInfoStatus().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.ShowDetailedInfoSetting) &&
                App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                Logging.LogInfo("MainPage.InitializeLockInfoStatus(): feature enabled.");

                _initialLockInfoStatusMode = _standbyScreenSettings.ShowDetailedAppStatus;
                OptionLockInfoStatus.Visibility = Visibility.Visible;
                OptionLockInfoStatus.IsChecked = _initialLockInfoStatusMode;
                if (OptionLockInfoStatus.IsChecked == true)
                {
                    OptionLockInfoStatus.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    OptionLockInfoStatus.Content = AppResources.NLGlance30ExceptionsOff;
                }

                // DetailedStatusSet comes from the lock screen read; if that read was skipped, the
                // default value decides.
                if (_lockScreenSettings.DetailedStatusSet)
                {
                    OptionLockInfoStatus.IsEnabled = true;
                }
                else
                {
                    OptionLockInfoStatus.IsEnabled = false;
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeLockInfoStatus(): feature disabled, hiding control.");

                OptionLockInfoStatus.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the bottom indicators toggle from the ShowQuickStatus bit. The toggle is enabled
        /// only when at least one quick status slot on the lock screen is in use.
        /// </summary>
        private void InitializeBottomIndicators()
        {
            Logging.LogInfo("MainPage.InitializeBottomIndicators().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                _initialBottomIndicatorsMode = (_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.ShowQuickStatus) > 0;
                BottomIndicatorsStatus.IsChecked = _initialBottomIndicatorsMode;
                if ((bool)BottomIndicatorsStatus.IsChecked)
                {
                    BottomIndicatorsStatus.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    BottomIndicatorsStatus.Content = AppResources.NLGlance30ExceptionsOff;
                }

                bool enableApps = false;

                // Stops at the first slot that is set. An empty collection or all false leaves the
                // toggle disabled.
                foreach (bool status in _lockScreenSettings.QuickStatusSet)
                {
                    if (status)
                    {
                        enableApps = true;
                        break;
                    }
                }

                if (enableApps)
                {
                    BottomIndicatorsStatus.IsEnabled = true;
                }
                else
                {
                    BottomIndicatorsStatus.IsEnabled = false;
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeBottomIndicators(): feature disabled, hiding control.");

                BottomIndicatorsStatus.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the app graphic toggle from the ForegroundGraphicsEnabled bit and chooses between
        /// the toggle, the explanatory text and the battery saver note from the lock screen
        /// provider and the power mode. When the feature pair is missing, all three are hidden.
        /// </summary>
        private void InitializeAppGraphic()
        {
            Logging.LogInfo("MainPage.InitializeAppGraphic().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.GlanceBackgroundGraphic) &&
                App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.LockScreenSettings))
            {
                Logging.LogInfo("MainPage.InitializeAppGraphic(): feature enabled.");

                _initialAppGraphicMode = (_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.ForegroundGraphicsEnabled) > 0;
                OptionAppGraphic.IsChecked = _initialAppGraphicMode;
                if (OptionAppGraphic.IsChecked == true)
                {
                    OptionAppGraphic.Content = AppResources.NLGlance30OnButttonText;
                }
                else
                {
                    OptionAppGraphic.Content = AppResources.NLGlance30ExceptionsOff;
                }

                // hide while the photo provider is in use, since no settings are available
                if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.PhotoBackgroundDelayedSetting) &&
                    (_lockScreenSettings.BackgroundProvider == PHOTO_PROVIDER_GUID ||
                     _lockScreenSettings.BackgroundProvider == EMPTY_PROVIDER_GUID))
                {
                    // The photo case takes precedence: with the photo or empty provider, none of
                    // the three elements is shown, whatever the app graphic provider.
                    OptionAppGraphic.Visibility = Visibility.Collapsed;
                    BackgroundAppText.Visibility = Visibility.Collapsed;
                    BackgroundAppBatterySave.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Guid appGraphicProvider = App.StandbyScreenApi.GetCurrentAppGraphicProvider();
                    // visible if no graphic is set, so app might want to set it
                    // visible if our graphic is set, so we can clear it
                    OptionAppGraphic.Visibility = Visibility.Visible;
                    // Battery saver is checked before the provider, so it disables the toggle even
                    // when the providers match.
                    if (Windows.Phone.System.Power.PowerManager.PowerSavingMode == Windows.Phone.System.Power.PowerSavingMode.On)
                    {
                        OptionAppGraphic.IsEnabled = false;
                        BackgroundAppText.Visibility = Visibility.Collapsed;
                        BackgroundAppBatterySave.Visibility = Visibility.Visible;
                    }
                    else if (appGraphicProvider != Guid.Empty &&
                             appGraphicProvider == _lockScreenSettings.BackgroundProvider)
                    {
                        // The toggle can be used only when an app graphic provider is set and it
                        // is the same app as the lock screen background provider. For example,
                        // equal non-empty GUIDs enable it; an empty app graphic provider disables
                        // it and shows the explanatory text.
                        OptionAppGraphic.IsEnabled = true;
                        BackgroundAppText.Visibility = Visibility.Collapsed;
                        BackgroundAppBatterySave.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        OptionAppGraphic.IsEnabled = false;
                        BackgroundAppText.Visibility = Visibility.Visible;
                        BackgroundAppBatterySave.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeAppGraphic(): feature disabled, hiding control.");

                OptionAppGraphic.Visibility = Visibility.Collapsed;
                BackgroundAppText.Visibility = Visibility.Collapsed;
                BackgroundAppBatterySave.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rewrites the info text of every item except Off and Hide, using the photo toggle's
        /// current visibility, then asks the selector to refresh its displayed text. Since it
        /// relies on OptionBackgroundPhoto.Visibility, it must run after that visibility is set.
        /// </summary>
        private void UpdateNightModeInfoText()
        {
            foreach (MultiValueItem multiValueItem in NightModeSelector.Items)
            {
                if (multiValueItem.Value != (int)AppNightMode.Off && multiValueItem.Value != (int)AppNightMode.ScheduledHide)
                {
                    if (OptionBackgroundPhoto.Visibility == Visibility.Visible)
                    {
                        multiValueItem.InfoText = AppResources.NLGlanceScreenNightModeHidePhotoText;
                    }
                    else
                    {
                        multiValueItem.InfoText = AppResources.NLGlance30DimstheglanceTXT;
                    }
                }
            }

            this.NightModeSelector.UpdateInfoText();
        }

        /// <summary>
        /// Sets the charging toggle and its note from AlwaysOnInCharger. The panel is shown only
        /// for Quick and Timeout modes, which overrides what InitializeStandby set earlier in the
        /// same one-time block.
        /// </summary>
        private void InitializeAlwaysOnCharging()
        {
            Logging.LogInfo("MainPage.InitializeAlwaysOnCharging().");

            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.AlwaysOnCharging))
            {
                Logging.LogInfo("MainPage.InitializeAlwaysOnCharging(): feature enabled.");

                AlwaysOnCharging.IsChecked = _standbyScreenSettings.AlwaysOnInCharger;
                if (AlwaysOnCharging.IsChecked == true)
                {
                    AlwaysOnCharging.Content = AppResources.NLGlance30OnButttonText;
                    AlwaysOnChargingText.Visibility = Visibility.Visible;
                }
                else
                {
                    AlwaysOnCharging.Content = AppResources.NLGlance30ExceptionsOff;
                    AlwaysOnChargingText.Visibility = Visibility.Collapsed;
                }

                // The snapshot is taken from the stored setting, not from the toggle, so the value
                // OnNavigatingFrom compares against does not depend on how the control handled the
                // assignment.
                _initialAlwaysOnChargingMode = _standbyScreenSettings.AlwaysOnInCharger;

                if (_standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Quick || _standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Timeout)
                {
                    AlwaysOnChargingPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                Logging.LogInfo("MainPage.InitializeAlwaysOnCharging(): feature disabled, hiding control.");

                AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Reports the click, then opens the system lock screen settings through the
        /// ms-settings-lock: URI. Also attached to the empty wallpaper link in
        /// InitializeBackgroundSync.
        /// </summary>
        private async void LockscreenSettingsLinkClicked(object sender, RoutedEventArgs e)
        {
            AppAnalytics.Instance.ReportEvent(string.Format(AppAnalytics.NAC_EVENT_FORMAT, "LockscreenSettingsLinkClicked", ""));

            // Launch Lockscreen settings page.
            await Launcher.LaunchUriAsync(new Uri("ms-settings-lock:"));
        }

        /// <summary>
        /// Chooses between the full-colour and the 1-bit version of the content paragraph from the
        /// panel's display mode. Full colour is assumed when the feature is missing, the call
        /// fails, or it throws. The chosen paragraph is filled by splitting its text around "{0}"
        /// and placing the link between the parts.
        /// </summary>
        private void InitializeLockScreenSettingsLaunchParagraph()
        {
            LumiaStandbyScreen.DisplayMode displayMode = LumiaStandbyScreen.DisplayMode.FullColor;
            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.GetDisplayProperties))
            {
                try
                {
                    LumiaStandbyScreen.PanelProperties panelProperties = new LumiaStandbyScreen.PanelProperties();
                    LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.GetPanelProperties(ref panelProperties);
                    if (retCode == LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                    {
                        displayMode = panelProperties.Mode;
                    }
                }
                catch (Exception) { }
            }

            // Only FullColor takes this branch; any other display mode uses the 1-bit controls and
            // text.
            if (displayMode == LumiaStandbyScreen.DisplayMode.FullColor)
            {
                this.ContentText.Visibility = Visibility.Visible;
                this.ExtraMargin_1bit.Visibility = Visibility.Collapsed;
                this.ContentText_1bit.Visibility = Visibility.Collapsed;

                String text = AppResources.NLGlance30SelectCaptionText;
                string line1 = string.Empty;
                string line2 = string.Empty;
                string[] subStrings = null;
                subStrings = System.Text.RegularExpressions.Regex.Split(text, @"\{0}");
                if (subStrings.Length > 0)
                {
                    line1 = subStrings[0];
                }
                if (subStrings.Length > 1)
                {
                    line2 = subStrings[1];
                }
                LockScreenSettingsLaunchRun1.Text = line1;

                LockScreenSettingsLaunchLink.Inlines.Clear();
                LockScreenSettingsLaunchLink.Inlines.Add(AppResources.NLGlance30SelectCaptionLinkTXT);
                // Attached with += and no removal; this method runs only in the one-time block of
                // OnNavigatedTo, so each page instance attaches it once.
                LockScreenSettingsLaunchLink.Click += LockscreenSettingsLinkClicked;

                LockScreenSettingsLaunchRun2.Text = line2;
            }
            else
            {
                this.ExtraMargin_1bit.Visibility = Visibility.Visible;
                this.ContentText_1bit.Visibility = Visibility.Visible;
                this.ContentText.Visibility = Visibility.Collapsed;

                string text = AppResources.NLGlanceScreenSelectNotificationsText;
                string line1 = string.Empty;
                string line2 = string.Empty;
                string[] subStrings = null;
                subStrings = System.Text.RegularExpressions.Regex.Split(text, @"\{0}");
                if (subStrings.Length > 0)
                {
                    line1 = subStrings[0];
                }
                if (subStrings.Length > 1)
                {
                    line2 = subStrings[1];
                }
                LockScreenSettingsLaunchRun1_1bit.Text = line1;

                LockScreenSettingsLaunchLink_1bit.Inlines.Clear();
                LockScreenSettingsLaunchLink_1bit.Inlines.Add(AppResources.NLGlance30SelectCaptionLinkTXT);
                LockScreenSettingsLaunchLink_1bit.Click += LockscreenSettingsLinkClicked;

                LockScreenSettingsLaunchRun2_1bit.Text = line2;
            }

        }

        /// <summary>
        /// Fills the background app paragraph and links it to the apps page. Like the lock screen
        /// paragraph, it runs once per page instance, so the click handler is attached once.
        /// </summary>
        private void InitializeBackgroundAppLaunchParagraph()
        {
            BackgroundAppLaunchRun1.Text = AppResources.NLGlance30BackgroundappOnFooterTXT;

            BackgroundAppLaunchLink.Inlines.Clear();
            BackgroundAppLaunchLink.Inlines.Add(AppResources.NLGlance30SeewhichappsTXT);
            BackgroundAppLaunchLink.Click += BackgroundAppLaunchLinkClicked;
        }

        /// <summary>
        /// Relative navigation within the app; Back from that page lands here again and runs
        /// OnNavigatedTo.
        /// </summary>
        private void BackgroundAppLaunchLinkClicked(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new System.Uri("/Pages/GlanceAppsPage.xaml", System.UriKind.Relative));
        }

        /// <summary>
        /// Applies the display's scale factor to the two zoom containers only when it exceeds 1; a
        /// factor of 1 or less leaves them at their markup defaults.
        /// </summary>
        private void ResizeElements()
        {
            double factor = ScreenSizeSupport.DisplayInformationEx.Default.AbsoluteScaleFactorBeforeNormalizing;

            if (factor > 1)
            {
                if (ZoomFactor != null)
                {
                    ZoomFactor.ZoomFactor = factor;
                }

                if (ZoomFactorHeader != null)
                {
                    ZoomFactorHeader.ZoomFactor = factor;
                }
            }
        }


        /// <summary>
        /// Sets both time controls from the stored night window and then selects the night mode
        /// item that matches the stored mode, colour and hide flag. It must run after
        /// InitializeNightModeControl, because the index fallbacks below depend on the item order
        /// built there. The time panel visibility follows the stored night mode.
        /// </summary>
        private void InitializeNightMode()
        {
            Logging.LogInfo("MainPage.InitializeNightMode().");

            //Set time
            StartTime.InitHour = _standbyScreenSettings.NightModeStartHour;
            StartTime.InitMinute = _standbyScreenSettings.NightModeStartMinute;

            EndTime.InitHour = _standbyScreenSettings.NightModeEndHour;
            EndTime.InitMinute = _standbyScreenSettings.NightModeEndMinute;

            StartTime.Initialize();
            EndTime.Initialize();

            MultiValueItem nightModeItem = null;
            // With colour support, the items are Off, Red, Green, Blue and optionally Hide. The
            // Hide flag is tested before the colour, so a stored hide with a stored colour still
            // selects Hide.
            if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeColors))
            {
                if (_standbyScreenSettings.NightMode != LumiaStandbyScreen.NightMode.Off)
                {
                    if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.NightModeHide) && _standbyScreenSettings.SwitchOffInNightMode)
                    {
                        nightModeItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledHide);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor == COLOR_NIGHT_MODE_RED)
                    {
                        nightModeItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledRed);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor == COLOR_NIGHT_MODE_GREEN)
                    {
                        nightModeItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledGreen);
                    }
                    else if (_standbyScreenSettings.NightModeCustomColor == COLOR_NIGHT_MODE_BLUE)
                    {
                        nightModeItem = NightModeSelector.Items.FirstOrDefault(x => x.Value == (int)AppNightMode.ScheduledBlue);
                    }

                    else
                    {
                        // A night mode that is on but has none of the three colours falls back to
                        // index 1, which in the colour list is the red item. For example, a null
                        // colour selects Red.
                        nightModeItem = NightModeSelector.Items[1];
                    }
                }
                else
                {
                    // Index 0 is always Off, since InitializeNightModeControl adds Off first.
                    nightModeItem = NightModeSelector.Items[0];
                }
            }
            else
            {
                if (_standbyScreenSettings.NightMode != LumiaStandbyScreen.NightMode.Off)
                {
                    // Without colour support the list is Off and Scheduled, so index 1 is
                    // Scheduled.
                    nightModeItem = NightModeSelector.Items[1];
                }
                else
                {
                    nightModeItem = NightModeSelector.Items[0];
                }
            }

            // Initialize may raise SelectionChanged; NightModePicker_SelectionChanged then finds
            // no difference and writes nothing.
            NightModeSelector.InitItemValue = nightModeItem.Value;
            NightModeSelector.Initialize();
            
            if (_standbyScreenSettings.NightMode == LumiaStandbyScreen.NightMode.On)
            {
                this.SetTimePanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.SetTimePanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Stores the picked conversion option and writes the whole settings object. Unlike the
        /// other handlers, there is no compare with the stored value, so every non-null selection
        /// is written.
        /// </summary>
        private void BackgroundImageConversionOptionsPicker_SelectionChanged(object sender, MultiValueEventArgs e)
        {
            if (e.Item != null)
            {
                // set background image filter options to the picker value
                Logging.LogInfo("MainPage.BackgroundImageConversionOptionsPicker_SelectionChanged(): Image conversion options selection changed.");
                _standbyScreenSettings.LockScreenBackgroundConversionOptions = e.Item.Value;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.BackgroundImageConversionOptionsPicker_SelectionChanged(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Stores the new mode, writes the settings, refreshes the tile, and shows or hides the
        /// panels for that mode. Switching to Off also clears the background graphic provider. A
        /// null item only hides the content panel.
        /// </summary>
        private void GlanceModePicker_SelectionChanged(object sender, MultiValueEventArgs e)
        {

            if (e.Item != null)
            {
                // The stored mode is compared first so that the selection made by Initialize in
                // InitializeStandby, which equals the stored mode, neither writes nor changes
                // panels.
                if (e.Item.Value == (int)_standbyScreenSettings.Mode)
                {
                    // may happen when initializing only, so we'll ignore it
                    return;
                }

                Logging.LogInfo("MainPage.GlanceModePicker_SelectionChanged(): Glance mode selection changed.");
                _standbyScreenSettings.Mode = (LumiaStandbyScreen.StandbyScreenMode)e.Item.Value;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.GlanceModePicker_SelectionChanged(): Failed to set Glance settings, err = " + retCode);
                }

                //update the App tile feedback text to match the new state
                //this shouldn't be here but at the application level but it prevents the tile from being updated while in the settings place.
                App.UpdateAppTileText(_standbyScreenSettings);

                if (_standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.Off)
                {
                    ContentSettingsPanel.Visibility = Visibility.Collapsed;
                    AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;

                    // Off clears the provider with Guid.Empty; a failure is logged and the panels
                    // stay hidden.
                    retCode = App.StandbyScreenApi.SetCurrentBackgroundGraphicProvider(Guid.Empty);
                    if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                    {
                        Logging.LogError("MainPage.GlanceModePicker_SelectionChanged(): Could not reset current Glance background graphic provider, err = " + retCode);
                    }
                }
                else
                {
                    ContentSettingsPanel.Visibility = Visibility.Visible;

                    // Same rule as InitializeStandby: hidden in always-on, shown for other modes
                    // when supported, and otherwise left as it was.
                    if (_standbyScreenSettings.Mode == LumiaStandbyScreen.StandbyScreenMode.AlwaysOn)
                    {
                        this.AlwaysOnChargingPanel.Visibility = Visibility.Collapsed;
                    }
                    else if (App.StandbyScreenApi.IsFeatureSupported(LumiaStandbyScreen.APIFeature.AlwaysOnCharging))
                    {
                        this.AlwaysOnChargingPanel.Visibility = Visibility.Visible;
                    }
                }

                // Runs for every non-null change, including to Off, since the provider reset can
                // change the photo controls.
                UpdateBackgroundPhotoControlsVisibility();
            }
            else
            {
                Logging.LogError("MainPage.GlanceModePicker_SelectionChanged(): Null item in glance mode selection change, hiding control");
                ContentSettingsPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps the picked item onto three stored fields: night mode on or off, custom colour, and
        /// the switch-off flag. Settings are written only when at least one of them changed. The
        /// time panel follows on or off at once, even if the write fails.
        /// </summary>
        private void NightModePicker_SelectionChanged(object sender, MultiValueEventArgs e)
        {
            if (e.Item != null)
            {
                // The old values are kept so the write can be skipped when the new selection maps
                // to the same stored state.
                LumiaStandbyScreen.NightMode oldNightMode = _standbyScreenSettings.NightMode;
                System.Windows.Media.Color? oldNightModeColor = _standbyScreenSettings.NightModeCustomColor;
                bool oldSwitchOffInNightMode = _standbyScreenSettings.SwitchOffInNightMode;

                if (e.Item.Value != (int)AppNightMode.Off)
                {
                    _standbyScreenSettings.NightMode = LumiaStandbyScreen.NightMode.On;
                    this.SetTimePanel.Visibility = Visibility.Visible;
                }
                else
                {
                    _standbyScreenSettings.NightMode = LumiaStandbyScreen.NightMode.Off;
                    this.SetTimePanel.Visibility = Visibility.Collapsed;
                }

                bool switchOffInNightMode = false;
                System.Windows.Media.Color? nightModeColor = null;

                // Red, Green and Blue set a colour. Hide sets only the switch-off flag. Scheduled
                // and Off leave both at their defaults of no colour and false.
                switch ((AppNightMode)e.Item.Value)
                {
                    case AppNightMode.ScheduledRed:
                        nightModeColor = COLOR_NIGHT_MODE_RED;
                        break;
                    case AppNightMode.ScheduledGreen:
                        nightModeColor = COLOR_NIGHT_MODE_GREEN;
                        break;
                    case AppNightMode.ScheduledBlue:
                        nightModeColor = COLOR_NIGHT_MODE_BLUE;
                        break;
                    case AppNightMode.ScheduledHide:
                        switchOffInNightMode = true;
                        break;
                    default:
                        break;
                }

                _standbyScreenSettings.NightModeCustomColor = nightModeColor;
                _standbyScreenSettings.SwitchOffInNightMode = switchOffInNightMode;

                // Example: changing from Red to Green keeps the mode on but changes the colour, so
                // the settings are written. Reselecting Red, or the echo from Initialize, changes
                // nothing and writes nothing.
                if (oldNightMode != _standbyScreenSettings.NightMode ||
                    oldNightModeColor != _standbyScreenSettings.NightModeCustomColor ||
                    oldSwitchOffInNightMode != _standbyScreenSettings.SwitchOffInNightMode)
                {
                    Logging.LogInfo("MainPage.NightModePicker_SelectionChanged(): Night mode selection changed.");
                    LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                    if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                    {
                        Logging.LogError("MainPage.NightModePicker_SelectionChanged(): Failed to set Glance settings, err = " + retCode);
                    }
                }
            }
            else
            {
                Logging.LogError("MainPage.NightModePicker_SelectionChanged(): Null item in night mode selection change, hiding control");
                this.SetTimePanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Uses the sender's Tag to update the start or end hour and minute, writing only when they
        /// differ from the stored values. retCode stays Success when nothing was written, so no
        /// error is logged for an unchanged time.
        /// </summary>
        private void NightModeTime_ValueChanged(object sender, TimeValueEventArgs e)
        {
            LumiaStandbyScreen.StandbyScreenReturnCode retCode = LumiaStandbyScreen.StandbyScreenReturnCode.Success;

            // The sender is cast to CustomTimeValueControl and its Tag to a nullable TimeType; a
            // null Tag skips the whole handler.
            TimeType? timeType = (TimeType?)((CustomTimeValueControl)sender).Tag;
            if (timeType != null)
            {
                switch ((TimeType)timeType)
                {
                    case TimeType.DarkModeStart:
                        if (e.Hour != _standbyScreenSettings.NightModeStartHour ||
                            e.Minute != _standbyScreenSettings.NightModeStartMinute)
                        {
                            Logging.LogInfo("MainPage.NightModeTime_ValueChanged(): night mode start changed. Time:" + e.Hour + ":" + e.Minute);
                            _standbyScreenSettings.NightModeStartHour = e.Hour;
                            _standbyScreenSettings.NightModeStartMinute = e.Minute;

                            retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        }
                        break;

                    case TimeType.DarkModeEnd:
                        if (e.Hour != _standbyScreenSettings.NightModeEndHour ||
                            e.Minute != _standbyScreenSettings.NightModeEndMinute)
                        {
                            Logging.LogInfo("MainPage.NightModeTime_ValueChanged(): night mode end changed. Time:" + e.Hour + ":" + e.Minute);
                            
                            _standbyScreenSettings.NightModeEndHour = e.Hour;
                            _standbyScreenSettings.NightModeEndMinute = e.Minute;
                            retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                        }
                        break;
                        
                }

                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.NightModeTime_ValueChanged(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        #region Standby

        /// <summary>
        /// Sets the DateEnabled bit and writes the settings, but only when the bit is clear. A
        /// second call with the bit already set does nothing, so an event that repeats the stored
        /// state sends no write.
        /// </summary>
        private void Date_Checked(object sender, RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.DateEnabled) == 0)
            {
                Logging.LogInfo("MainPage.Date_Checked().");
                OptionDate.Content = AppResources.NLGlance30OnButttonText;

                _standbyScreenSettings.DrawElements |= (int)LumiaStandbyScreen.StandbyScreenElements.DateEnabled;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.Date_Checked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Mirror of Date_Checked: clears DateEnabled and writes only when the bit is currently
        /// set.
        /// </summary>
        private void Date_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.DateEnabled) > 0)
            {
                Logging.LogInfo("MainPage.Date_Unchecked().");
                OptionDate.Content = AppResources.NLGlance30ExceptionsOff;

                _standbyScreenSettings.DrawElements &= ~(int)LumiaStandbyScreen.StandbyScreenElements.DateEnabled;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.Date_Unchecked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Guarded by the ShowDetailedAppStatus flag. Turning on sets both the element bit in
        /// DrawElements and the flag before the single write.
        /// </summary>
        private void LockInfo_Checked(object sender, RoutedEventArgs e)
        {
            if (!_standbyScreenSettings.ShowDetailedAppStatus)
            {
                Logging.LogInfo("MainPage.LockInfo_Checked().");
                OptionLockInfoStatus.Content = AppResources.NLGlance30OnButttonText;

                _standbyScreenSettings.DrawElements |= (int)LumiaStandbyScreen.StandbyScreenElements.ShowDetailedAppStatus;
                _standbyScreenSettings.ShowDetailedAppStatus = true;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.LockInfo_Checked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Guarded by the flag. Turning off clears only the flag, then writes.
        /// </summary>
        private void LockInfo_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_standbyScreenSettings.ShowDetailedAppStatus)
            {
                Logging.LogInfo("MainPage.LockInfo_Unchecked().");
                OptionLockInfoStatus.Content = AppResources.NLGlance30ExceptionsOff;

                _standbyScreenSettings.ShowDetailedAppStatus = false;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.LockInfo_Unchecked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Sets the ShowQuickStatus bit and writes only when it is clear, so repeating the stored
        /// state writes nothing.
        /// </summary>
        private void BottomIndicators_Checked(object sender, RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.ShowQuickStatus) == 0)
            {
                Logging.LogInfo("MainPage.BottomIndicators_Checked().");
                BottomIndicatorsStatus.Content = AppResources.NLGlance30OnButttonText;

                _standbyScreenSettings.DrawElements |= (int)LumiaStandbyScreen.StandbyScreenElements.ShowQuickStatus;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.BottomIndicators_Checked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Clears ShowQuickStatus and writes only when it is set.
        /// </summary>
        private void BottomIndicators_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.ShowQuickStatus) > 0)
            {
                Logging.LogInfo("MainPage.BottomIndicators_Unchecked().");
                BottomIndicatorsStatus.Content = AppResources.NLGlance30ExceptionsOff;

                _standbyScreenSettings.DrawElements &= ~(int)LumiaStandbyScreen.StandbyScreenElements.ShowQuickStatus;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.BottomIndicators_Unchecked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }
        
        /// <summary>
        /// The checked photo toggle corresponds to a set GraphicsRemoved bit, the same mapping
        /// InitializeBackgroundSync reads. The bit is set and written only when clear.
        /// </summary>
        private void BackgroundPhoto_Checked(object sender, RoutedEventArgs e)
        {
            //if not already enabled; activate photo graphic
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.GraphicsRemoved) == 0)
            {
                Logging.LogInfo("MainPage.BackgroundPhoto_Checked().");
                OptionBackgroundPhoto.Content = AppResources.NLGlance30OnButttonText;
                
                _standbyScreenSettings.DrawElements |= (int)LumiaStandbyScreen.StandbyScreenElements.GraphicsRemoved;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.BackgroundPhoto_Checked(): Failed to set Glance settings, err = " + retCode);
                }

                // Visibility is recomputed after the write because the conversion list depends on
                // the toggle's checked state.
                UpdateBackgroundPhotoControlsVisibility();
            }
        }

        /// <summary>
        /// Clears GraphicsRemoved and writes only when it is set, then recomputes the photo
        /// controls so the conversion list hides.
        /// </summary>
        private void BackgroundPhoto_Unchecked(object sender, RoutedEventArgs e)
        {
            //if not disabled; disable photo graphic
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.GraphicsRemoved) > 0)
            {
                Logging.LogInfo("MainPage.BackgroundPhoto_Unchecked().");
                OptionBackgroundPhoto.Content = AppResources.NLGlance30ExceptionsOff;

                _standbyScreenSettings.DrawElements &= ~(int)LumiaStandbyScreen.StandbyScreenElements.GraphicsRemoved;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.BackgroundPhoto_Unchecked(): Failed to set Glance settings, err = " + retCode);
                }

                UpdateBackgroundPhotoControlsVisibility();
            }
        }

        /// <summary>
        /// Sets ForegroundGraphicsEnabled and writes only when the bit is clear.
        /// </summary>
        private void AppGraphic_Checked(object sender, RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.ForegroundGraphicsEnabled) == 0)
            {
                Logging.LogInfo("MainPage.AppGraphic_Checked().");
                OptionAppGraphic.Content = AppResources.NLGlance30OnButttonText;

                _standbyScreenSettings.DrawElements |= (int)LumiaStandbyScreen.StandbyScreenElements.ForegroundGraphicsEnabled;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.AppGraphic_Checked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Clears ForegroundGraphicsEnabled and writes only when the bit is set.
        /// </summary>
        private void AppGraphic_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((_standbyScreenSettings.DrawElements & (int)LumiaStandbyScreen.StandbyScreenElements.ForegroundGraphicsEnabled) > 0)
            {
                Logging.LogInfo("MainPage.AppGraphic_Unchecked().");
                OptionAppGraphic.Content = AppResources.NLGlance30ExceptionsOff;

                _standbyScreenSettings.DrawElements &= ~(int)LumiaStandbyScreen.StandbyScreenElements.ForegroundGraphicsEnabled;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.AppGraphic_Unchecked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Guarded by AlwaysOnInCharger. Switching on updates the label, the flag and the note
        /// before the write, so the note shows even if the write fails.
        /// </summary>
        private void AlwaysOnCharging_Checked(object sender, RoutedEventArgs e)
        {
            if (!_standbyScreenSettings.AlwaysOnInCharger)
            {
                Logging.LogInfo("MainPage.AlwaysOnCharging_Checked().");
                AlwaysOnCharging.Content = AppResources.NLGlance30OnButttonText;
                _standbyScreenSettings.AlwaysOnInCharger = true;

                AlwaysOnChargingText.Visibility = Visibility.Visible;

                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.AlwaysOnCharging_Checked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        /// <summary>
        /// Guarded by AlwaysOnInCharger. Switching off hides the note and clears the flag, then
        /// writes the settings.
        /// </summary>
        private void AlwaysOnCharging_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_standbyScreenSettings.AlwaysOnInCharger)
            {
                Logging.LogInfo("MainPage.AlwaysOnCharging_Unchecked().");
                AlwaysOnCharging.Content = AppResources.NLGlance30ExceptionsOff;

                AlwaysOnChargingText.Visibility = Visibility.Collapsed;

                _standbyScreenSettings.AlwaysOnInCharger = false;
                LumiaStandbyScreen.StandbyScreenReturnCode retCode = App.StandbyScreenApi.SetStandbyScreenSettings(_standbyScreenSettings);
                if (retCode != LumiaStandbyScreen.StandbyScreenReturnCode.Success)
                {
                    Logging.LogError("MainPage.AlwaysOnCharging_Unchecked(): Failed to set Glance settings, err = " + retCode);
                }
            }
        }

        #endregion Standby

        #endregion Methods
    }
}
