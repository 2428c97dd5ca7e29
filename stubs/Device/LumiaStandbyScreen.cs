// Stand-in for the phone's standby screen service (LumiaStandbyScreen); no part of the app.
using System;
using System.Collections.Generic;

namespace LumiaStandbyScreen {
    /// <summary>
    /// Optional service features the page asks about.
    /// </summary>
    public enum APIFeature {
        GetDisplayProperties,
        PhotoBackgroundDelayedSetting,
        GlanceBackgroundGraphic,
        SystemGraphic,
        LockScreenSettings,
        DateSetting,
        NightModeColors,
        NightModeHide,
        AlwaysOnCharging,
        BackgroundInfoSetting,
        ShowDetailedInfoSetting
    }

    public enum StandbyScreenReturnCode { Success, Failure }

    /// <summary>
    /// Bits of StandbyScreenSettings.DrawElements.
    /// </summary>
    [Flags]
    public enum StandbyScreenElements {
        DigitalTimeEnabled = 1,
        StatusGraphicEnabled = 2,
        DateEnabled = 4,
        GraphicsRemoved = 8,
        ShowQuickStatus = 16,
        ShowDetailedAppStatus = 32,
        ForegroundGraphicsEnabled = 64
    }

    public enum StandbyScreenMode { Off, Quick, Timeout, AlwaysOn }

    public enum NightMode { Off, On }

    /// <summary>
    /// FullColor, or OneBit for a panel that shows only black and white.
    /// </summary>
    public enum DisplayMode { FullColor, OneBit }

    public enum LockScreenBackgroundConversionOptions { BlackAndWhite, Color, AccentColor }

    /// <summary>
    /// The standby screen settings; the service copies them in and out.
    /// </summary>
    public class StandbyScreenSettings {
        /// <summary>
        /// StandbyScreenElements bits.
        /// </summary>
        public int DrawElements { get; set; }
        public StandbyScreenMode Mode { get; set; }
        public NightMode NightMode { get; set; }
        public System.Windows.Media.Color? NightModeCustomColor { get; set; }
        public bool SwitchOffInNightMode { get; set; }
        public int NightModeStartHour { get; set; }
        public int NightModeStartMinute { get; set; }
        public int NightModeEndHour { get; set; }
        public int NightModeEndMinute { get; set; }
        /// <summary>
        /// A LockScreenBackgroundConversionOptions value.
        /// </summary>
        public int LockScreenBackgroundConversionOptions { get; set; }
        public bool ShowDetailedAppStatus { get; set; }
        public bool AlwaysOnInCharger { get; set; }

        public StandbyScreenSettings Copy() {
            return (StandbyScreenSettings)MemberwiseClone();
        }
    }

    /// <summary>
    /// What the lock screen shows: its background and its status apps.
    /// </summary>
    public class LockScreenSettings {
        public Guid BackgroundProvider { get; set; }
        public string BackgroundPath { get; set; }
        public bool DetailedStatusSet { get; set; }
        /// <summary>
        /// One entry per quick status slot; true where an app is set. Empty until read.
        /// </summary>
        public bool[] QuickStatusSet { get; set; } = new bool[0];

        public LockScreenSettings Copy() {
            LockScreenSettings copy = (LockScreenSettings)MemberwiseClone();
            copy.QuickStatusSet = (bool[])QuickStatusSet.Clone();
            return copy;
        }
    }

    /// <summary>
    /// Size and colour mode of the display panel.
    /// </summary>
    public class PanelProperties {
        public int PanelWidthPixels { get; set; }
        public double PanelWidthMm { get; set; }
        public double PanelHeightMm { get; set; }
        public DisplayMode Mode { get; set; }

        public PanelProperties Copy() {
            return (PanelProperties)MemberwiseClone();
        }
    }

    /// <summary>
    /// An installed app that can draw on the standby screen.
    /// </summary>
    public class StandbyScreenApp {
        public string Name { get; set; }
        public Guid AppGuid { get; set; }

        /// <summary>
        /// Reads "Name:guid"; the name ends at the last ':'.
        /// </summary>
        public static StandbyScreenApp Parse(string text) {
            int colon = text.LastIndexOf(':');
            if (colon < 0) {
                throw new FormatException("Expected Name:guid, got \"" + text + "\".");
            }
            StandbyScreenApp app = new StandbyScreenApp();
            app.Name = text.Substring(0, colon);
            app.AppGuid = Guid.Parse(text.Substring(colon + 1));
            return app;
        }

        public override string ToString() {
            return Name + ":" + AppGuid;
        }
    }

    public class StandbyScreenNotAvailableException : Exception {
        public StandbyScreenNotAvailableException(string message) : base(message) {
        }
    }

    public class StandbyScreenIncompatibleVersionException : Exception {
        public StandbyScreenIncompatibleVersionException(string message) : base(message) {
        }
    }

    /// <summary>
    /// The device side of the service. Tests and the host set these fields; StandbyScreen reads
    /// and writes them.
    /// </summary>
    public static class StandbyScreenDevice {
        public static bool Available;
        public static bool IncompatibleVersion;
        public static string ServiceVersion;
        public static APIFeature[] Features;
        /// <summary>
        /// Returned by every Get* read; on Failure the caller's object is left as it is.
        /// </summary>
        public static StandbyScreenReturnCode ReadResult;
        public static StandbyScreenSettings Settings;
        public static LockScreenSettings LockScreen;
        public static PanelProperties Panel;
        public static Guid ApplicationGuid;
        public static Guid BackgroundGraphicProvider;
        public static Guid AppGraphicProvider;
        public static StandbyScreenApp[] Apps;
        public static bool SystemGraphicCleared;
        /// <summary>
        /// A copy of each settings object written, in order.
        /// </summary>
        public static List<StandbyScreenSettings> Writes;

        static StandbyScreenDevice() {
            Reset();
        }

        /// <summary>
        /// Back to one typical phone: every feature, a 720 px panel, mode Timeout.
        /// </summary>
        public static void Reset() {
            Available = true;
            IncompatibleVersion = false;
            ServiceVersion = "3.1.0.100";
            Features = (APIFeature[])Enum.GetValues(typeof(APIFeature));
            ReadResult = StandbyScreenReturnCode.Success;

            Settings = new StandbyScreenSettings();
            Settings.Mode = StandbyScreenMode.Timeout;
            Settings.DrawElements = (int)(StandbyScreenElements.DigitalTimeEnabled | StandbyScreenElements.StatusGraphicEnabled | StandbyScreenElements.DateEnabled);
            Settings.NightMode = NightMode.Off;
            Settings.NightModeCustomColor = null;
            Settings.SwitchOffInNightMode = false;
            Settings.NightModeStartHour = 22;
            Settings.NightModeStartMinute = 0;
            Settings.NightModeEndHour = 7;
            Settings.NightModeEndMinute = 0;
            Settings.LockScreenBackgroundConversionOptions = (int)LockScreenBackgroundConversionOptions.Color;
            Settings.ShowDetailedAppStatus = false;
            Settings.AlwaysOnInCharger = false;

            LockScreen = new LockScreenSettings();
            LockScreen.BackgroundProvider = new Guid("5B04B775-356B-4AA0-AAF8-6491FFEA5632");
            LockScreen.BackgroundPath = "/Photos/lockscreen.jpg";
            LockScreen.DetailedStatusSet = true;
            LockScreen.QuickStatusSet = new bool[5];

            Panel = new PanelProperties();
            Panel.PanelWidthPixels = 720;
            Panel.PanelWidthMm = 68;
            Panel.PanelHeightMm = 121;
            Panel.Mode = DisplayMode.FullColor;

            ApplicationGuid = new Guid("0D6B6E2A-4C1F-4E8B-9A53-2F7C1B0E5A11");
            BackgroundGraphicProvider = Guid.Empty;
            AppGraphicProvider = Guid.Empty;
            Apps = new StandbyScreenApp[] {
                new StandbyScreenApp { Name = "Weather", AppGuid = new Guid("A1E3C5D7-1111-4B2C-8D3E-000000000001") },
                new StandbyScreenApp { Name = "Calendar", AppGuid = new Guid("A1E3C5D7-2222-4B2C-8D3E-000000000002") }
            };
            SystemGraphicCleared = false;
            Writes = new List<StandbyScreenSettings>();
        }
    }

    /// <summary>
    /// The app's connection to the service, backed by StandbyScreenDevice.
    /// </summary>
    public class StandbyScreen {
        public StandbyScreen(Guid applicationGuid, string token) {
            if (!StandbyScreenDevice.Available) {
                throw new StandbyScreenNotAvailableException("The standby screen service is not available.");
            }
            if (StandbyScreenDevice.IncompatibleVersion) {
                throw new StandbyScreenIncompatibleVersionException("The standby screen service version is incompatible.");
            }
        }

        public static Guid GetCurrentApplicationGuid() {
            return StandbyScreenDevice.ApplicationGuid;
        }

        /// <summary>
        /// On Failure the version is null.
        /// </summary>
        public StandbyScreenReturnCode GetServiceVersion(out string version) {
            version = null;
            if (StandbyScreenDevice.ReadResult == StandbyScreenReturnCode.Success) {
                version = StandbyScreenDevice.ServiceVersion;
            }
            return StandbyScreenDevice.ReadResult;
        }

        public bool IsFeatureSupported(APIFeature feature) {
            return StandbyScreenDevice.Features != null && Array.IndexOf(StandbyScreenDevice.Features, feature) >= 0;
        }

        public StandbyScreenReturnCode GetStandbyScreenSettings(ref StandbyScreenSettings settings) {
            if (StandbyScreenDevice.ReadResult == StandbyScreenReturnCode.Success) {
                settings = StandbyScreenDevice.Settings.Copy();
            }
            return StandbyScreenDevice.ReadResult;
        }

        public StandbyScreenReturnCode SetStandbyScreenSettings(StandbyScreenSettings settings) {
            StandbyScreenDevice.Settings = settings.Copy();
            StandbyScreenDevice.Writes.Add(settings.Copy());
            return StandbyScreenReturnCode.Success;
        }

        public StandbyScreenReturnCode GetLockScreenSettings(ref LockScreenSettings settings) {
            if (StandbyScreenDevice.ReadResult == StandbyScreenReturnCode.Success) {
                settings = StandbyScreenDevice.LockScreen.Copy();
            }
            return StandbyScreenDevice.ReadResult;
        }

        public StandbyScreenReturnCode GetPanelProperties(ref PanelProperties properties) {
            if (StandbyScreenDevice.ReadResult == StandbyScreenReturnCode.Success) {
                properties = StandbyScreenDevice.Panel.Copy();
            }
            return StandbyScreenDevice.ReadResult;
        }

        public Guid GetCurrentBackgroundGraphicProvider() {
            return StandbyScreenDevice.BackgroundGraphicProvider;
        }

        public StandbyScreenReturnCode SetCurrentBackgroundGraphicProvider(Guid provider) {
            StandbyScreenDevice.BackgroundGraphicProvider = provider;
            return StandbyScreenReturnCode.Success;
        }

        public Guid GetCurrentAppGraphicProvider() {
            return StandbyScreenDevice.AppGraphicProvider;
        }

        public StandbyScreenReturnCode SetCurrentAppGraphicProvider(Guid provider) {
            StandbyScreenDevice.AppGraphicProvider = provider;
            return StandbyScreenReturnCode.Success;
        }

        public StandbyScreenReturnCode ClearSystemGraphic() {
            StandbyScreenDevice.SystemGraphicCleared = true;
            return StandbyScreenReturnCode.Success;
        }

        /// <summary>
        /// The installed apps that can draw on the standby screen.
        /// </summary>
        public IList<StandbyScreenApp> GetStandbyScreenApps() {
            return new List<StandbyScreenApp>(StandbyScreenDevice.Apps ?? new StandbyScreenApp[0]);
        }
    }
}
