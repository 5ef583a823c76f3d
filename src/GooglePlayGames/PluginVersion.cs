// Version 0.9.02

namespace GooglePlayGames {
    /// <summary>
    /// Provides versioning information for the plugin.
    /// </summary>
    public class PluginVersion {

        /// <summary>
        /// The numerical version code representing this version.
        /// </summary>
        public const int VersionInt = 2306;

        /// <summary>
        /// The human readable representation of this version.
        /// </summary>
        public const string VersionString = "0.9.02";

        /// <summary>
        /// The minimum Google Play Services version code required for the
        /// plugin to work.
        /// </summary>
        public const long MinGmsCoreVersionCode = 4452000L;
    }
}
