namespace GooglePlayGames
{
    public class PluginVersion
    {
        /// <summary>
        /// Each key is the release number padded to five digits, so 0.9.36 gives "00936".
        /// VersionKey27Patch adds a letter suffix.
        /// </summary>
        public const string VersionKeyCPP = "00911";
        public const string VersionKeyU5 = "00915";
        public const string VersionKey27Patch = "00927a";
        public const string VersionKeyJarResolver = "00928";
        public const string VersionKeyNativeCRM = "00930";
        public const string VersionKeyJNIStats = "00934";
        public const string VersionKeyJarResolverDLL = "00935";

        public const int VersionInt = 2358;

        /// <summary>
        /// The string version of the plugin for consumers of the plugin.
        /// </summary>
        public const string VersionString = "0.9.36";
        public const string VersionKey = "00936";

        /// <summary>
        /// The min gms core version required for this plugin version.  This can be
        /// a higher number when some APIs are required that are not avialalbe in the
        /// lower version of GmsCore
        /// </summary>
        public const int MinGmsCoreVersionCode = 8487000;

        /// <summary>
        /// "9+" accepts any Play Services version whose major number is 9 or higher.
        /// </summary>
        public const string PlayServicesVersionConstraint = "9+";
    }
}
