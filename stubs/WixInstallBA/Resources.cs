// Stands in for the host's SetupPagesLib resources, with the strings the pages use.
namespace SetupPagesLib.Properties
{
    public static class Resources
    {
        public static string FeatureDescription_Size => "Size: {0}";
        public static string FeatureDescription_DownloadSize => "Download size: {0}";
        public static string FeatureDescription_State => "State: {0}";
        public static string FeatureDescription_PackageUpgradeDetected => "An upgrade of this package was detected.";
    }
}
