// Stand-in for the analytics server client (Nokia.Analytics); no part of the app.
using System.Collections.Generic;
using System.Text;

namespace Nokia.Analytics {
    public enum AnalyticsConsentStatus { Allow, Deny }

    public class AnalyticsPrivacyInfo {
        public AnalyticsConsentStatus ApplicationSpecificConsent { get; set; }
    }

    public class AnalyticsConfiguration {
        public int MinimumBundleSize { get; set; }
        public string ApplicationLanguage { get; set; }
    }

    /// <summary>
    /// Key and value pairs sent with a report, in the order they were added.
    /// </summary>
    public class AnalyticsCustomParameters {
        public IList<KeyValuePair<string, object>> Items { get; } = new List<KeyValuePair<string, object>>();

        public void Add(string key, string value) {
            Items.Add(new KeyValuePair<string, object>(key, value));
        }

        public void Add(string key, int value) {
            Items.Add(new KeyValuePair<string, object>(key, value));
        }
    }

    /// <summary>
    /// One report received by the server.
    /// </summary>
    public class AnalyticsRecord {
        /// <summary>
        /// "UserActivity", "Error", "Start", "Stop", "Activate" or "Deactivate".
        /// </summary>
        public string Kind { get; set; }
        public string Screen { get; set; }
        public string Name { get; set; }
        public AnalyticsCustomParameters Parameters { get; set; }

        /// <summary>
        /// For example "UserActivity MainPage DateMode_1 Key=Value".
        /// </summary>
        public override string ToString() {
            StringBuilder text = new StringBuilder(Kind);
            if (Screen != null) {
                text.Append(' ').Append(Screen);
            }
            if (Name != null) {
                text.Append(' ').Append(Name);
            }
            if (Parameters != null) {
                foreach (KeyValuePair<string, object> pair in Parameters.Items) {
                    text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
                }
            }
            return text.ToString();
        }
    }

    public class AnalyticsLogging {
        public void LogUserActivity(string screen, string name) {
            AnalyticsHandle.Record("UserActivity", screen, name, null);
        }

        public void LogUserActivity(string screen, string name, AnalyticsCustomParameters parameters) {
            AnalyticsHandle.Record("UserActivity", screen, name, parameters);
        }

        public void LogError(string screen, string name, AnalyticsCustomParameters parameters) {
            AnalyticsHandle.Record("Error", screen, name, parameters);
        }
    }

    public class AnalyticsSession {
        public void Stop(string screen) {
            AnalyticsHandle.Record("Stop", screen, null, null);
        }
    }

    /// <summary>
    /// A connection to the server. Every report from any handle goes to the static Records.
    /// </summary>
    public class AnalyticsHandle {
        /// <summary>
        /// Everything reported, in order.
        /// </summary>
        public static List<AnalyticsRecord> Records = new List<AnalyticsRecord>();

        public AnalyticsPrivacyInfo PrivacyInfo { get; } = new AnalyticsPrivacyInfo();
        public AnalyticsConfiguration Configuration { get; } = new AnalyticsConfiguration();
        public AnalyticsSession Session { get; } = new AnalyticsSession();
        public AnalyticsLogging Logging { get; } = new AnalyticsLogging();

        /// <summary>
        /// While true, requested handles wait until DeliverHandles(), as they would for a slow
        /// server. Only a test's own call sets it.
        /// </summary>
        public static bool HoldHandles;

        private static readonly List<AnalyticsHandleAsyncProxy> _waiting = new List<AnalyticsHandleAsyncProxy>();

        /// <summary>
        /// Hands a new handle to the proxy and raises its notification before returning, unless
        /// HoldHandles keeps it waiting.
        /// </summary>
        public static void BeginGetInstanceAsync(string appKey, string appName, string appVersion, AnalyticsHandleAsyncProxy proxy) {
            _waiting.Add(proxy);
            if (!HoldHandles) {
                DeliverHandles();
            }
        }

        /// <summary>
        /// Hands each waiting proxy its new handle, in the order they were requested.
        /// </summary>
        public static void DeliverHandles() {
            List<AnalyticsHandleAsyncProxy> waiting = new List<AnalyticsHandleAsyncProxy>(_waiting);
            _waiting.Clear();
            foreach (AnalyticsHandleAsyncProxy proxy in waiting) {
                AnalyticsHandle handle = new AnalyticsHandle();
                proxy.Handle = handle;
                proxy.RaiseHandleConstructionNotification(handle);
            }
        }

        public static void Activate(string screen) {
            Record("Activate", screen, null, null);
        }

        public static void Deactivate(string screen) {
            Record("Deactivate", screen, null, null);
        }

        internal static void Record(string kind, string screen, string name, AnalyticsCustomParameters parameters) {
            Records.Add(new AnalyticsRecord { Kind = kind, Screen = screen, Name = name, Parameters = parameters });
        }
    }

    public delegate void HandleConstructionNotificationHandler(AnalyticsHandle handle);

    /// <summary>
    /// Receives the handle that BeginGetInstanceAsync creates.
    /// </summary>
    public class AnalyticsHandleAsyncProxy {
        public AnalyticsHandle Handle { get; set; }

        public event HandleConstructionNotificationHandler HandleConstructionNotification;

        /// <summary>
        /// Starts the handle's session on the given screen.
        /// </summary>
        public void Start(string screen, AnalyticsCustomParameters parameters) {
            AnalyticsHandle.Record("Start", screen, null, parameters);
        }

        internal void RaiseHandleConstructionNotification(AnalyticsHandle handle) {
            HandleConstructionNotification?.Invoke(handle);
        }
    }
}
