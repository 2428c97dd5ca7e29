/*
 * Wraps a Nokia.Analytics handle behind a lazily created singleton. Start and Activate each create
 * a new async proxy, store it and request a handle. When the handle arrives, a callback sets
 * consent, bundle size and language, then starts or reactivates the session with the current
 * screen name. Every reporting method reads the handle through LogHandle, drops its input while
 * that is null, and tags each entry with the current screen. Stop closes the session under the
 * name AppClosingScreen.
 */
using Nokia.Analytics;
using System.Collections.Generic;

namespace Nokia.StandbySettings.Model {
    public class AppAnalytics {

        /// <summary>
        /// Two-part event name pattern: string.Format(NAC_EVENT_FORMAT, "Menu", "Open") gives
        /// "Menu_Open".
        /// </summary>
        public const string NAC_EVENT_FORMAT = "{0}_{1}";
        /// <summary>
        /// Key, name and version are passed unchanged to the BeginGetInstanceAsync calls in both
        /// Start and Activate.
        /// </summary>
        private const string NAC_KEY = "YOUR_ANALYTICS_APP_KEY";
        private const string APPLICATION_NAME = "GlanceSettings";
        private const string APPLICATION_VERSION = "3.5";

        private static AppAnalytics _instance;
        /// <summary>
        /// Created on first read, which also writes a one-time info log; Logging.LogError reaches
        /// this property too, so the first logged error can create the instance.
        /// </summary>
        public static AppAnalytics Instance {
            get {
                if (_instance == null) {
                    _instance = new AppAnalytics();
                    Logging.LogInfo("AppAnalytics.Instance: instance created.");
                }

                return _instance;
            }
        }

        /// <summary>
        /// Replaced by each Start or Activate call; null until one of them runs, and its Handle
        /// stays null until the async construction completes.
        /// </summary>
        private AnalyticsHandleAsyncProxy _analyticsProxy { get; set; }
        private AnalyticsCustomParameters _sessionParams = new AnalyticsCustomParameters();
        /// <summary>
        /// Screen name attached to every activity, error and session call; it begins as
        /// AppStartScreen so a session started before any navigation still has a name.
        /// </summary>
        private string _currentScreen = "AppStartScreen";

        public string CurrentScreen {
            get {
                return _currentScreen;
            }
            set {
                if (value != _currentScreen) {
                    _currentScreen = value;
                }
            }
        }

        /// <summary>
        /// Returns null both before Start and while the handle is still being constructed, so
        /// reporting methods called then discard their data without error.
        /// </summary>
        public AnalyticsLogging LogHandle {
            get {
                if (_analyticsProxy == null || _analyticsProxy.Handle == null) {
                    return null;
                }
                return _analyticsProxy.Handle.Logging;
            }
        }

        public void Start() {
            Logging.LogInfo("AppAnalytics.Start(): Starting analytics.");
            AnalyticsHandleAsyncProxy analyticsProxy = new AnalyticsHandleAsyncProxy();
            _analyticsProxy = analyticsProxy;
            // Subscribed before the handle is requested, so the notification cannot be missed.
            // Consent and configuration are set before the session starts, and the session takes
            // the screen name current at callback time. The callback uses its own proxy, which
            // Activate may have replaced in the field by then.
            analyticsProxy.HandleConstructionNotification += (args) => {
                analyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Allow;
                analyticsProxy.Handle.Configuration.MinimumBundleSize = 5;
                analyticsProxy.Handle.Configuration.ApplicationLanguage = "en";
                analyticsProxy.Start(_currentScreen, null);
            };
            AnalyticsHandle.BeginGetInstanceAsync(NAC_KEY, APPLICATION_NAME, APPLICATION_VERSION, analyticsProxy);
        }

        public void Deactivate() {
            Logging.LogInfo("AppAnalytics.Deactivate(): Deactivating analytics.");
            // Static call using the current screen name; the stored proxy is left as it is.
            AnalyticsHandle.Deactivate(_currentScreen);
        }

        public void Activate() {
            Logging.LogInfo("AppAnalytics.Activate(): Reactivating analytics.");
            // Activation is requested here at once and again when the new handle is constructed,
            // each time with the screen name current at that moment; unlike Start's callback, this
            // one starts no session on the proxy.
            AnalyticsHandle.Activate(_currentScreen);
            AnalyticsHandleAsyncProxy analyticsProxy = new AnalyticsHandleAsyncProxy();
            _analyticsProxy = analyticsProxy;
            analyticsProxy.HandleConstructionNotification += (args) => {
                analyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Allow;
                analyticsProxy.Handle.Configuration.MinimumBundleSize = 5;
                analyticsProxy.Handle.Configuration.ApplicationLanguage = "en";
                AnalyticsHandle.Activate(_currentScreen);
            };
            AnalyticsHandle.BeginGetInstanceAsync(NAC_KEY, APPLICATION_NAME, APPLICATION_VERSION, analyticsProxy);
        }

        public void Stop() {
            Logging.LogInfo("AppAnalytics.Stop(): Stopping analytics.");
            // Set before stopping so the session closes under AppClosingScreen; the screen name
            // stays changed even when no session exists.
            CurrentScreen = "AppClosingScreen";
            if ((_analyticsProxy != null) && (_analyticsProxy.Handle != null) && (_analyticsProxy.Handle.Session != null)) {
                _analyticsProxy.Handle.Session.Stop(_currentScreen);
            }
        }

        public void ReportEvents(List<string> analyticsEvents) {
            // Without a handle the list is not enumerated; otherwise each event is logged
            // separately under the same screen name.
            if (LogHandle != null) {
                foreach (string analyticsEvent in analyticsEvents) {
                    LogHandle.LogUserActivity(_currentScreen, analyticsEvent);
                }
            }
        }

        public void ReportEvent(string analyticsEvent) {
            if (LogHandle != null) {
                LogHandle.LogUserActivity(_currentScreen, analyticsEvent);
            }
        }

        public void ReportEvent(string analyticsEvent, string key, string value) {
            // Holds exactly one key/value pair; it is built even when no handle exists and is then
            // discarded.
            AnalyticsCustomParameters eventParameters = new AnalyticsCustomParameters();
            eventParameters.Add(key, value);
            if (LogHandle != null) {
                LogHandle.LogUserActivity(_currentScreen, analyticsEvent, eventParameters);
            }
        }

        public void LogError(string message) {
            // Blank or whitespace-only messages are skipped; others are sent as an "Error" entry
            // carrying a Message parameter.
            if (!string.IsNullOrWhiteSpace(message) && LogHandle != null) {
                AnalyticsCustomParameters eventParameters = new AnalyticsCustomParameters();
                eventParameters.Add("Message", message);
                LogHandle.LogError(CurrentScreen, "Error", eventParameters);
            }
        }

        public void LogException(string message, System.Exception ex) {
            if (LogHandle != null) {
                AnalyticsCustomParameters eventParameters = new AnalyticsCustomParameters();
                eventParameters.Add("Message", message);
                // Example: an exception whose inner exception has the message "timeout" yields
                // Message, HResult, ExceptionMessage if non-blank, InnerHResult and
                // InnerExceptionMessage. An inner exception with a blank message adds neither
                // inner field, and a null ex sends Message alone.
                if (ex != null) {
                    eventParameters.Add("HResult", ex.HResult);
                    if (!string.IsNullOrWhiteSpace(ex.Message)) {
                        eventParameters.Add("ExceptionMessage", ex.Message);
                    }
                    if (ex.InnerException != null && !string.IsNullOrWhiteSpace(ex.InnerException.Message)) {
                        eventParameters.Add("InnerHResult", ex.InnerException.HResult);
                        eventParameters.Add("InnerExceptionMessage", ex.InnerException.Message);
                    }
                }
                LogHandle.LogError(CurrentScreen, "Exception", eventParameters);
            }
        }
    }
}
