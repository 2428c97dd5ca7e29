/*
 * Exposes one shared, statically created resource object through an instance property, so every
 * LocalizedStrings instance returns the same resources.
 */
namespace Nokia.StandbySettings {
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings {
        public global::StandbySettings.L10n.Resx.AppResources LocalizedResources { get { return _localizedResources; } }

        private static global::StandbySettings.L10n.Resx.AppResources _localizedResources = new global::StandbySettings.L10n.Resx.AppResources();
    }
}
