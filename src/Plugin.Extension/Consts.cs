/*
 * Compile-time constants for the plugin: a license module id, a user PIN, two service endpoints,
 * release version and type, and naming values.
 */
namespace Plugin.Extension
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string IikoUserPin = "<iiko-user-pin>";
        public const string SentryDsn = "https://<sentry-key>@sentry.example/49";
        public const string ElkUrl = "https://crm4rest.elk.example";
        /// <summary>
        /// Being const, these values are copied into referencing assemblies when they compile, so
        /// those assemblies need a rebuild after a change.
        /// </summary>
        public const string ReleaseVersion = "0.5.24";
        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-ixtano";
        public const string SourceName = "plugin";

        public const string PluginName = "IxtanoPlugin";
    }
}
