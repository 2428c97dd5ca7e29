/*
 * Routes messages to the GlanceWinPRT CETWLogging singleton. The error overloads first forward to
 * AppAnalytics, so errors are also reported to analytics before they reach the trace log.
 */
namespace Nokia.StandbySettings.Model {
    public static class Logging {

        public static void LogInfo(string info) {
            GlanceWinPRT.CETWLogging.Instance().LogInfo(info);
        }

        public static void LogWarning(string warning) {
            GlanceWinPRT.CETWLogging.Instance().LogWarning(warning);
        }

        public static void LogError(string error) {
            AppAnalytics.Instance.LogError(error);
            GlanceWinPRT.CETWLogging.Instance().LogError(error);
        }

        public static void LogError(string error, System.Exception exception) {
            AppAnalytics.Instance.LogException(error, exception);
            // Example: "Save failed" with HResult 5 and message "Denied" becomes "Save failed
            // HResult:5 Message:Denied"; a zero HResult is omitted. Analytics receives the
            // unmodified text because it is called first.
            if (exception != null) {
                if (exception.HResult != 0) {
                    error += " HResult:" + exception.HResult;
                }
                if (!string.IsNullOrWhiteSpace(exception.Message)) {
                    error += " Message:" + exception.Message;
                }
            }
            GlanceWinPRT.CETWLogging.Instance().LogError(error);
        }
    }
}
