/*
 * Drives the settings page end to end: xUnit builds a new instance for each test, so the
 * constructor resets the shared static state of the device, updater, registry, analytics,
 * launcher, reboot flag, power mode and App.StandbyScreenApi before every test. A test then
 * changes what StandbyScreenDevice reports and calls Open to start the app and reach MainPageBlue.
 * Controls are found by their XAML names, and results are read back from
 * StandbyScreenDevice.Settings, the registry, the tile text, the analytics records, the launcher
 * and the open message box. Because all of this state is static, the assembly attribute turns off
 * parallel test runs.
 */
using LumiaStandbyScreen;
using MarketplaceUpdate;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using Nokia.Analytics;
using Nokia.DeviceToolkit.WinPRT;
using Nokia.StandbySettings.Controls;
using Nokia.StandbySettings.Model;
using Nokia.StandbySettings.Pages;
using StandbySettings.L10n.Resx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Windows.Phone.System.Power;
using Windows.System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StandbySettings.Tests {
    /// <summary>
    /// Starts the app as the phone does (App, Launching, the main page in App.RootFrame), drives the
    /// page through its controls and reads what reached the stand-ins.
    /// </summary>
    public class MainPageTests {
        /// <summary>
        /// A fixed non-empty GUID that tests store as a provider id, so that the page sees some
        /// provider set.
        /// </summary>
        private static readonly Guid OtherApp = new Guid("3F2504E0-4F89-11D3-9A0C-0305E82C3301");

        /// <summary>
        /// Set by Open; a test that calls Open again replaces both.
        /// </summary>
        private App _app;
        private MainPageBlue _page;

        /// <summary>
        /// Without this reset, values one test wrote to these statics would carry over into the
        /// next.
        /// </summary>
        public MainPageTests() {
            StandbyScreenDevice.Reset();
            ServiceUpdater.Reset();
            RegistryUtils.RegistryUtils.Values.Clear();
            AnalyticsHandle.Records.Clear();
            AnalyticsHandle.HoldHandles = false;
            Launcher.LaunchedUris.Clear();
            DeviceToolkitClient.RebootRequested = false;
            PowerManager.PowerSavingMode = PowerSavingMode.Off;
            // Nulled so that a test can tell whether this Open set it; the unavailable-service
            // test expects it to stay null.
            App.StandbyScreenApi = null;
        }

        /// <summary>
        /// Runs the launch steps in the phone's order: App constructor, Launching, then navigation;
        /// the page exists only after the navigation, so RootFrame.Content is read last.
        /// </summary>
        private void Open() {
            // Makes relative paths resolve against the test output folder.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            _app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            App.RootFrame.Navigate(new Uri("/Pages/MainPageBlue.xaml", UriKind.Relative));
            _page = (MainPageBlue)App.RootFrame.Content;
        }

        /// <summary>
        /// A misspelled name gives null from FindName and the cast passes null on, so the failure
        /// shows up as a NullReferenceException where the result is used.
        /// </summary>
        private ToggleSwitch Toggle(string name) {
            return (ToggleSwitch)_page.FindName(name);
        }

        /// <summary>
        /// The lookup goes through the named control because FindName searches only the nearest
        /// name scope at or above the element it is called on.
        /// </summary>
        private ListPicker Picker(string name) {
            return (ListPicker)((CustomMultiValueControl)_page.FindName(name)).FindName("MultiValue");
        }

        private TimePicker Time(string name) {
            return (TimePicker)((CustomTimeValueControl)_page.FindName(name)).FindName("TimeValue");
        }

        /// <summary>
        /// An element counts as visible only if neither it nor any ancestor is Collapsed, because a
        /// collapsed panel hides its children; a name that is not found gives true, since the loop
        /// starts at null.
        /// </summary>
        private bool Visible(string name) {
            for (DependencyObject element = (DependencyObject)_page.FindName(name); element != null; element = element.Parent) {
                if (element is UIElement && ((UIElement)element).Visibility == Visibility.Collapsed) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read afresh on each use, so it shows what the page has written so far; tests also write
        /// it before Open to seed the values the page reads.
        /// </summary>
        private static StandbyScreenSettings Settings {
            get { return StandbyScreenDevice.Settings; }
        }

        /// <summary>
        /// True when the flag's bit is set: for a flag worth 4 and DrawElements of 5, 5 &amp; 4 is
        /// 4, so true; with DrawElements 3, 3 &amp; 4 is 0, so false.
        /// </summary>
        private static bool Has(StandbyScreenElements element) {
            return (Settings.DrawElements & (int)element) != 0;
        }

        /// <summary>
        /// Back text of the first active tile; the tests expect it to follow the mode:
        /// AppTileString1 for Off, AppTileString3 for Timeout and AppTileString4 for AlwaysOn.
        /// </summary>
        private static string TileText {
            get { return ((FlipTileData)ShellTile.ActiveTiles[0].Data).BackContent; }
        }

        /// <summary>
        /// With the default device state, the page is expected to set two registry values on open,
        /// select Timeout and show the controls for that mode; the bottom indicators toggle starts
        /// disabled, unlike in TogglesWriteTheirBitOrFlag, where a quick status slot is set.
        /// </summary>
        [Fact]
        public void OpeningShowsTheControlsOfTheServiceAndSetsTheRegistry() {
            Open();

            Assert.Equal(-1, RegistryUtils.RegistryUtils.GetRegistryValue(@"Software\OEM\Nokia\GLANCEPROVIDER", "OBAProvider"));
            Assert.Equal(1, RegistryUtils.RegistryUtils.GetRegistryValue(@"Software\OEM\Nokia\OBAs", "DisableGlancePinBoardAppsAgent"));
            Assert.Equal("Timeout", ((MultiValueItem)Picker("StandbyScreenModeList").SelectedItem).Name);
            Assert.Equal(AppResources.AppTileString3, TileText);
            Assert.True(Toggle("OptionDate").IsChecked);
            Assert.True(Visible("OptionBackgroundPhoto"));
            Assert.False(Visible("OptionAppGraphic"));
            Assert.True(Visible("AlwaysOnChargingPanel"));
            Assert.False(Visible("SetTimePanel"));
            Assert.True(Toggle("OptionLockInfoStatus").IsEnabled);
            Assert.False(Toggle("BottomIndicatorsStatus").IsEnabled);
            Assert.Equal(AppResources.NLGlance30DateText, Toggle("OptionDate").Header);
            Assert.Equal(AppResources.NLGlance30SelectCaptionLinkTXT, ((Run)((Hyperlink)_page.FindName("LockScreenSettingsLaunchLink")).Inlines[0]).Text);
        }

        /// <summary>
        /// Two opens in one test: first with the service unavailable, then available but with a
        /// failed read and without the LockScreenSettings feature; both are expected to hide the
        /// scroll viewer.
        /// </summary>
        [Fact]
        public void AnUnavailableServiceOrAFailedReadHidesTheControls() {
            StandbyScreenDevice.Available = false;
            Open();
            Assert.False(Visible("GlanceScrollViewer"));
            Assert.Null(App.StandbyScreenApi);
            // Going back is expected to end the analytics session even when the service was
            // missing.
            App.RootFrame.GoBack();
            Assert.Equal("Stop AppClosingScreen", AnalyticsHandle.Records.Last().ToString());

            StandbyScreenDevice.Available = true;
            StandbyScreenDevice.ReadResult = StandbyScreenReturnCode.Failure;
            StandbyScreenDevice.Features = StandbyScreenDevice.Features.Where(feature => feature != APIFeature.LockScreenSettings).ToArray();
            Open();
            Assert.False(Visible("GlanceScrollViewer"));
            // A failed read must not lead to any write back to the device.
            Assert.Empty(StandbyScreenDevice.Writes);
        }

        /// <summary>
        /// With another app set as the background graphic provider, switching to Off is expected to
        /// clear it to Guid.Empty; index 3 of the mode list is AlwaysOn and index 0 is Off.
        /// </summary>
        [Fact]
        public void ChoosingAModeWritesItAndTheTileText() {
            StandbyScreenDevice.BackgroundGraphicProvider = OtherApp;
            Open();

            Picker("StandbyScreenModeList").SelectedIndex = 3;
            Assert.Equal(StandbyScreenMode.AlwaysOn, Settings.Mode);
            Assert.Equal(AppResources.AppTileString4, TileText);
            Assert.False(Visible("AlwaysOnChargingPanel"));

            Picker("StandbyScreenModeList").SelectedIndex = 0;
            Assert.Equal(StandbyScreenMode.Off, Settings.Mode);
            Assert.Equal(AppResources.AppTileString1, TileText);
            Assert.False(Visible("ContentSettingsPanel"));
            Assert.Equal(Guid.Empty, StandbyScreenDevice.BackgroundGraphicProvider);
        }

        /// <summary>
        /// Index 2 is expected to mean On with a green custom colour, and index 4 the switch-off
        /// item, which sets SwitchOffInNightMode and clears the colour.
        /// </summary>
        [Fact]
        public void NightModeWritesItsColourOrHideFlagAndAStoredColourPicksItsItem() {
            Open();
            ListPicker nightMode = Picker("NightModeSelector");

            nightMode.SelectedIndex = 2;
            Assert.Equal(NightMode.On, Settings.NightMode);
            Assert.Equal(Color.FromArgb(255, 0, 255, 0), Settings.NightModeCustomColor);
            Assert.True(Visible("SetTimePanel"));

            nightMode.SelectedIndex = 4;
            Assert.True(Settings.SwitchOffInNightMode);
            Assert.Null(Settings.NightModeCustomColor);

            // Seeding a stored blue colour and reopening checks the reverse mapping: the picker
            // must select SetTimeBlue from the settings.
            Settings.SwitchOffInNightMode = false;
            Settings.NightModeCustomColor = Color.FromArgb(255, 0, 0, 255);
            Open();
            Assert.Equal("SetTimeBlue", ((MultiValueItem)Picker("NightModeSelector").SelectedItem).Name);
        }

        /// <summary>
        /// Each picker is focused first, as a tap would do, and the title of TimePickerPage must
        /// then match it; a value of 23:15 is expected to be written as start hour 23 and start
        /// minute 15.
        /// </summary>
        [Fact]
        public void ANewStartOrEndTimeIsWritten() {
            Open();

            Time("StartTime").Focus();
            Assert.Equal(AppResources.NLGlance30StartTXT, TimePickerPage.PageTitle);
            Time("StartTime").Value = DateTime.Today.AddHours(23).AddMinutes(15);
            Assert.Equal(23, Settings.NightModeStartHour);
            Assert.Equal(15, Settings.NightModeStartMinute);

            Time("EndTime").Focus();
            Assert.Equal(AppResources.NLGlance30EndTXT, TimePickerPage.PageTitle);
            Time("EndTime").Value = DateTime.Today.AddHours(6).AddMinutes(30);
            Assert.Equal(6, Settings.NightModeEndHour);
            Assert.Equal(30, Settings.NightModeEndMinute);
        }

        /// <summary>
        /// Another app as lock screen background and app graphic provider, plus quick status slot 2
        /// set, make the bottom indicators toggle enabled and the app graphic toggle visible; each
        /// toggle is then expected to set its bit in DrawElements or its own flag.
        /// </summary>
        [Fact]
        public void TogglesWriteTheirBitOrFlag() {
            StandbyScreenDevice.LockScreen.BackgroundProvider = OtherApp;
            StandbyScreenDevice.AppGraphicProvider = OtherApp;
            StandbyScreenDevice.LockScreen.QuickStatusSet[2] = true;
            Open();

            Toggle("OptionDate").IsChecked = false;
            Assert.False(Has(StandbyScreenElements.DateEnabled));

            Toggle("OptionLockInfoStatus").IsChecked = true;
            Assert.True(Settings.ShowDetailedAppStatus);
            Assert.True(Has(StandbyScreenElements.ShowDetailedAppStatus));

            Assert.True(Toggle("BottomIndicatorsStatus").IsEnabled);
            Toggle("BottomIndicatorsStatus").IsChecked = true;
            Assert.True(Has(StandbyScreenElements.ShowQuickStatus));

            Assert.True(Visible("OptionAppGraphic"));
            Toggle("OptionAppGraphic").IsChecked = true;
            Assert.True(Has(StandbyScreenElements.ForegroundGraphicsEnabled));

            Toggle("AlwaysOnCharging").IsChecked = true;
            Assert.True(Settings.AlwaysOnInCharger);
            Assert.True(Visible("AlwaysOnChargingText"));
        }

        /// <summary>
        /// A stored AccentColor option is expected to be replaced by Color on open, and the filter
        /// list stays hidden until the photo toggle is on; index 0 of that list is BlackAndWhite.
        /// </summary>
        [Fact]
        public void PhotoToggleAndFilterWriteTheirSettingsUnlessPowerSavingIsOn() {
            Settings.LockScreenBackgroundConversionOptions = (int)LockScreenBackgroundConversionOptions.AccentColor;
            Open();
            Assert.Equal((int)LockScreenBackgroundConversionOptions.Color, Settings.LockScreenBackgroundConversionOptions);
            Assert.False(Visible("BackgroundImageConversionOptionsList"));

            Toggle("OptionBackgroundPhoto").IsChecked = true;
            Assert.True(Has(StandbyScreenElements.GraphicsRemoved));
            Assert.True(Visible("BackgroundImageConversionOptionsList"));
            Picker("BackgroundImageConversionOptionsList").SelectedIndex = 0;
            Assert.Equal((int)LockScreenBackgroundConversionOptions.BlackAndWhite, Settings.LockScreenBackgroundConversionOptions);

            // The second Open, with power saving on, expects the photo toggle disabled and the
            // battery-save note shown.
            PowerManager.PowerSavingMode = PowerSavingMode.On;
            Open();
            Assert.False(Toggle("OptionBackgroundPhoto").IsEnabled);
            Assert.True(Visible("BackgroundPhotoBatterySave"));
        }

        /// <summary>
        /// Single throws unless exactly one URI was launched, so a second launch from one click
        /// would fail the test.
        /// </summary>
        [Fact]
        public void TheLockScreenLinkLaunchesItsSettingsAndIsReported() {
            Open();
            ((Hyperlink)_page.FindName("LockScreenSettingsLaunchLink")).RaiseClick();

            Assert.Equal(new Uri("ms-settings-lock:"), Launcher.LaunchedUris.Single());
            Assert.Contains(AnalyticsHandle.Records, record => record.Kind == "UserActivity" && record.Name == "LockscreenSettingsLinkClicked_");
        }

        /// <summary>
        /// The first click is expected to list the apps StandbyScreenDevice reports by default,
        /// Weather then Calendar; after GoBack, an empty app array must give an empty list and the
        /// no-apps text.
        /// </summary>
        [Fact]
        public void TheAppsLinkOpensThePageOfAppsOrItsNoAppsText() {
            StandbyScreenDevice.LockScreen.BackgroundProvider = OtherApp;
            Open();
            Assert.True(Visible("BackgroundAppText"));

            ((Hyperlink)_page.FindName("BackgroundAppLaunchLink")).RaiseClick();
            GlanceAppsPage apps = (GlanceAppsPage)App.RootFrame.Content;
            Assert.Equal(new[] { "Weather", "Calendar" }, ((StackPanel)apps.FindName("ApplicationsList")).Children.Cast<TextBlock>().Select(app => app.Text));
            Assert.Equal(Visibility.Collapsed, ((UIElement)apps.FindName("NoApplicationsText")).Visibility);

            // The second click uses the same _page object, so this relies on GoBack returning to
            // that page.
            App.RootFrame.GoBack();
            StandbyScreenDevice.Apps = new StandbyScreenApp[0];
            ((Hyperlink)_page.FindName("BackgroundAppLaunchLink")).RaiseClick();
            apps = (GlanceAppsPage)App.RootFrame.Content;
            Assert.Empty(((StackPanel)apps.FindName("ApplicationsList")).Children);
            Assert.Equal(Visibility.Visible, ((UIElement)apps.FindName("NoApplicationsText")).Visibility);
        }

        [Fact]
        public void AnOfferedUpdateIsInstalledAndRestartRebootsTheDevice() {
            ServiceUpdater.Offer("720p_hi", new Version(3, 2, 0, 0));
            Open();

            Assert.Equal(AppResources.NwwpDisplaytouchsettingsRestartTitle, Guide.OpenMessageBox.Title);
            Assert.False(Visible("GlanceScrollViewer"));
            // Button 0 is expected to request a reboot and show RebootPage; in the next test,
            // button 1 closes the app instead.
            Guide.AnswerMessageBox(0);
            Assert.True(DeviceToolkitClient.RebootRequested);
            Assert.Equal(AppResources.NwwpDisplaytouchsettingRestartingText, ((TextBlock)((RebootPage)App.RootFrame.Content).FindName("RestartingText")).Text);
        }

        /// <summary>
        /// An 80 by 140 mm panel is expected to take the update without the _hi suffix, so the only
        /// available update seen is the 720p one at 3.2.0.0.
        /// </summary>
        [Fact]
        public void AnUpdateForALargePanelHasNoHiSuffixAndLaterClosesTheApp() {
            StandbyScreenDevice.Panel.PanelWidthMm = 80;
            StandbyScreenDevice.Panel.PanelHeightMm = 140;
            ServiceUpdater.Offer("720p_hi", new Version(3, 3, 0, 0));
            ServiceUpdater.Offer("720p", new Version(3, 2, 0, 0));
            Open();
            bool terminated = false;
            _app.Terminated += (sender, e) => terminated = true;

            Assert.Equal(new Version(3, 2, 0, 0), ServiceUpdater.GetAvailableServiceUpdates(null).Single().Version);
            Guide.AnswerMessageBox(1);
            Assert.True(terminated);
            Assert.False(DeviceToolkitClient.RebootRequested);

            // The installed update is newer than the running service, so the prompt comes again.
            Assert.Equal(AppResources.NwwpDisplaytouchsettingsRestartTitle, Guide.OpenMessageBox.Title);
            // Dismissing clears Guide.OpenMessageBox, which the constructor does not reset, so no
            // open box carries over into another test.
            Guide.AnswerMessageBox(null);
        }

        [Fact]
        public void GoingBackReportsExactlyTheChangedSettingsAndClosesTheSession() {
            Open();
            Picker("StandbyScreenModeList").SelectedIndex = 3;
            Toggle("OptionDate").IsChecked = false;
            Time("StartTime").Value = DateTime.Today.AddHours(23).AddMinutes(15);
            // Cleared after the changes so that only what GoBack reports remains; the expected
            // list fixes both the text of each change and the order: mode, date, start time, then
            // the stop record.
            AnalyticsHandle.Records.Clear();

            App.RootFrame.GoBack();

            Assert.Equal(new[] {
                "UserActivity MainPage StandbyScreenModeList_AlwaysOn",
                "UserActivity MainPage DateMode_0",
                "UserActivity MainPage StartTime StartTime=23:15",
                "Stop AppClosingScreen" }, AnalyticsHandle.Records.Select(record => record.ToString()));
        }

        /// <summary>
        /// A plain deactivate and reactivate is expected to give Deactivate and then Activate
        /// twice.
        /// </summary>
        [Fact]
        public void DeactivationAndActivationReachTheAnalyticsSession() {
            Open();
            Assert.Equal("Start", AnalyticsHandle.Records.First().Kind);
            AnalyticsHandle.Records.Clear();

            PhoneApplicationService.Current.RaiseDeactivated();
            App.RootFrame.Reactivate();

            Assert.Equal(new[] { "Deactivate", "Activate", "Activate" }, AnalyticsHandle.Records.Select(record => record.Kind));

            // Resumed before the server answered: the first session still starts.
            AnalyticsHandle.HoldHandles = true;
            // The analytics handles are held back so that the app resumes before the first session
            // has one; delivering them afterwards must still produce a Start record.
            Open();
            PhoneApplicationService.Current.RaiseDeactivated();
            App.RootFrame.Reactivate();
            AnalyticsHandle.DeliverHandles();
            Assert.Contains(AnalyticsHandle.Records, record => record.Kind == "Start");
        }

        [Fact]
        public void LogErrorWritesTheSuffixedTextToTheEventLogAndThePlainTextToAnalytics() {
            Open();
            Exception exception = new InvalidOperationException("Bad");
            StringWriter eventLog = new StringWriter();
            TextWriter standardError = Console.Error;
            // Console.Error is restored in finally, so a throwing call cannot leave later tests
            // writing to this StringWriter.
            Console.SetError(eventLog);
            try {
                Logging.LogError("Save failed", exception);
            } finally {
                Console.SetError(standardError);
            }

            // The event log text is expected to append the HResult and message to the given text,
            // while the analytics record keeps only the given text as its first parameter.
            Assert.Contains("Save failed HResult:" + exception.HResult + " Message:Bad", eventLog.ToString());
            AnalyticsRecord record = AnalyticsHandle.Records.Last();
            Assert.Equal("Exception", record.Name);
            Assert.Equal(new KeyValuePair<string, object>("Message", "Save failed"), record.Parameters.Items[0]);
        }

        [Fact]
        public void GetAppVersionReadsTheManifest() {
            Open();
            Assert.Equal("3.5.0.0", _page.GetAppVersion());
        }
    
        [Fact]
        public void TheServiceVersionIsReadWithDotsOrCommasAndAnOldOneClearsTheSystemGraphic() {
            StandbyScreenDevice.ServiceVersion = "3,0,0,90";
            Open();
            Assert.Equal(new Version(3, 0, 0, 90), _page.GetServiceVersionFromService());
            Assert.True(StandbyScreenDevice.SystemGraphicCleared);
            Assert.False(Visible("ContentOptions"));

            StandbyScreenDevice.ServiceVersion = "3.1";
            Assert.Equal(new Version(1, 0, 0, 0), _page.GetServiceVersionFromService());
        }

        /// <summary>
        /// Without NightModeHide the hide item is missing; the second filter runs on the already
        /// filtered array, so both features are absent for the second Open, leaving Off and
        /// SetTime, and a stored NightMode.On then selects SetTime.
        /// </summary>
        [Fact]
        public void NightModeItemsFollowTheFeatures() {
            StandbyScreenDevice.Features = StandbyScreenDevice.Features.Where(feature => feature != APIFeature.NightModeHide).ToArray();
            Open();
            Assert.Equal(new[] { "Off", "SetTimeRed", "SetTimeGreen", "SetTimeBlue" }, Picker("NightModeSelector").Items.Cast<MultiValueItem>().Select(item => item.Name));

            StandbyScreenDevice.Features = StandbyScreenDevice.Features.Where(feature => feature != APIFeature.NightModeColors).ToArray();
            Settings.NightMode = NightMode.On;
            Open();
            Assert.Equal(new[] { "Off", "SetTime" }, Picker("NightModeSelector").Items.Cast<MultiValueItem>().Select(item => item.Name));
            Assert.Equal("SetTime", ((MultiValueItem)Picker("NightModeSelector").SelectedItem).Name);
        }

        /// <summary>
        /// GetChanges is called three times into one list: at the initial selection it is expected
        /// to add nothing, after index 1 one entry, and after returning to index 0 nothing again.
        /// </summary>
        [Fact]
        public void GetChangesReportsOnlyASelectionOtherThanTheInitialOne() {
            Open();
            CustomMultiValueControl nightMode = (CustomMultiValueControl)_page.FindName("NightModeSelector");
            List<string> changes = new List<string>();

            nightMode.GetChanges(AppAnalytics.NAC_EVENT_FORMAT, changes);
            Picker("NightModeSelector").SelectedIndex = 1;
            nightMode.GetChanges(AppAnalytics.NAC_EVENT_FORMAT, changes);
            Picker("NightModeSelector").SelectedIndex = 0;
            nightMode.GetChanges(AppAnalytics.NAC_EVENT_FORMAT, changes);

            Assert.Equal(new[] { "NightModeSelector_SetTimeRed" }, changes);
        }

        /// <summary>
        /// Opening the picker in place (Expanded) is expected to stop vertical scrolling, and
        /// returning to Normal to restore Auto.
        /// </summary>
        [Fact]
        public void ThePageDoesNotScrollWhileAPickerIsOpenInPlace() {
            Open();
            ScrollViewer scrollViewer = (ScrollViewer)_page.FindName("GlanceScrollViewer");

            Picker("StandbyScreenModeList").ListPickerMode = ListPickerMode.Expanded;
            Assert.Equal(ScrollBarVisibility.Disabled, scrollViewer.VerticalScrollBarVisibility);
            Picker("StandbyScreenModeList").ListPickerMode = ListPickerMode.Normal;
            Assert.Equal(ScrollBarVisibility.Auto, scrollViewer.VerticalScrollBarVisibility);
        }
    }
}
