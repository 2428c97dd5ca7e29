// Stand-in for the store's updates of the standby screen service (MarketplaceUpdate); no part of the app.
using System;
using System.Collections.Generic;

namespace MarketplaceUpdate {
    /// <summary>
    /// Offered and installed packages of the standby screen service.
    /// </summary>
    public class ServiceUpdater {
        public enum Resolution { WVGA, WVGA_HI, WXGA, WXGA_HI, HD720p, HD1080p, WQHD }

        public static class ResolutionHelper {
            public static Resolution CurrentResolution = Resolution.HD720p;
        }

        /// <summary>
        /// One service package for one resolution key, such as "720p_hi".
        /// </summary>
        public class ServiceUpdate {
            public string ResolutionKey { get; set; }
            public Version Version { get; set; }
        }

        /// <summary>
        /// What the store offers; empty until a test calls Offer.
        /// </summary>
        public static List<ServiceUpdate> Offers = new List<ServiceUpdate>();
        public static List<ServiceUpdate> Installed = new List<ServiceUpdate>();

        public static void Offer(string resolutionKey, Version version) {
            Offers.Add(new ServiceUpdate { ResolutionKey = resolutionKey, Version = version });
        }

        /// <summary>
        /// Installs the newest offer for parameters["MYRESOLUTION"] that is newer than the
        /// installed version, and says whether it did.
        /// </summary>
        public static bool ProcessServiceUpdates(Dictionary<string, string> parameters) {
            string key = parameters["MYRESOLUTION"];
            Version installed = InstalledVersion();
            ServiceUpdate best = null;
            foreach (ServiceUpdate offer in Offers) {
                if (offer.ResolutionKey == key && offer.Version > installed && (best == null || offer.Version > best.Version)) {
                    best = offer;
                }
            }
            if (best == null) {
                return false;
            }
            Offers.Remove(best);
            Installed.Add(best);
            return true;
        }

        /// <summary>
        /// The installed packages, newest first; the filter is ignored.
        /// </summary>
        public static IList<ServiceUpdate> GetAvailableServiceUpdates(string filter) {
            List<ServiceUpdate> list = new List<ServiceUpdate>(Installed);
            list.Sort((a, b) => b.Version.CompareTo(a.Version));
            return list;
        }

        public static Version GetCurrentServiceVersion(ServiceUpdate update) {
            return update.Version;
        }

        public static void Reset() {
            Offers.Clear();
            Installed.Clear();
            ResolutionHelper.CurrentResolution = Resolution.HD720p;
        }

        /// <summary>
        /// The newest installed package, else the version the service reports.
        /// </summary>
        private static Version InstalledVersion() {
            Version newest = null;
            foreach (ServiceUpdate update in Installed) {
                if (newest == null || update.Version > newest) {
                    newest = update.Version;
                }
            }
            if (newest == null) {
                newest = Version.Parse(LumiaStandbyScreen.StandbyScreenDevice.ServiceVersion);
            }
            return newest;
        }
    }
}
