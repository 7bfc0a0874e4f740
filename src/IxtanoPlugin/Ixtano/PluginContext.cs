/*
 * Holds the Ixtano settings, and the menu and organization clients built from them, in static
 * properties that Initialize fills and Main reads. Initialize looks for IxtanoConfig.xml beside
 * the plug-in assembly and deserializes it when present; otherwise it takes IxtanoConfig.Default.
 * Calling it again replaces the settings and both clients.
 */
using System.IO;
using System.Xml.Serialization;
using Clients.Ixtano.Clients;
using Clients.Ixtano.Models;
using Serilog;

namespace Plugin.Ixtano {
    /// <summary>
    ///     Настройки и клиенты Ixtano, общие для всего плагина
    /// </summary>
    public static class PluginContext {
        public const string ConfigFileName = "IxtanoConfig.xml";

        public static IxtanoConfig Config { get; private set; }
        public static MenuItemsClient MenuItemsClient { get; private set; }
        public static OrganizationClient OrganizationClient { get; private set; }

        public static void Initialize() {
            var path = Path.Combine(Path.GetDirectoryName(typeof(PluginContext).Assembly.Location), ConfigFileName);
            if (File.Exists(path)) {
                using (var reader = File.OpenRead(path))
                    Config = (IxtanoConfig)new XmlSerializer(typeof(IxtanoConfig)).Deserialize(reader);
            }
            else {
                Config = IxtanoConfig.Default;
            }
            // The clients are built only after Config is set, since both take it.
            MenuItemsClient = new MenuItemsClient(Config, Log.Logger);
            OrganizationClient = new OrganizationClient(Config, Log.Logger);
        }
    }
}
