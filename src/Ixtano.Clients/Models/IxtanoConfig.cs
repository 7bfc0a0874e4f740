/*
 * Configuration holding two token-and-URL pairs and a terminal id. It binds from JSON under
 * snake_case keys or from XML as elements, and is exposed through IIxtanoConfig.
 */
using Clients.Ixtano.Interfaces;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Clients.Ixtano.Models
{
    public sealed class IxtanoConfig : IIxtanoConfig
    {
        [JsonProperty("organization_token")]
        [XmlElement]
        public string OrganizationToken { get; set; }
        
        [JsonProperty("organization_url")]
        [XmlElement]
        public string OrganizationUrl { get; set; }
        
        [JsonProperty("menu_token")]
        [XmlElement]
        public string MenuToken { get; set; }
        
        [JsonProperty("menu_url")]
        [XmlElement]
        public string MenuUrl { get; set; }
        
        [JsonProperty("terminal_id")]
        [XmlElement]
        public string TerminalId { get; set; }

        /// <summary>
        /// Each read builds a new instance with fixed tokens and URLs; TerminalId is left null.
        /// </summary>
        public static IxtanoConfig Default => new IxtanoConfig
        {
            OrganizationToken = "_",
            OrganizationUrl  = "https://branch.example",
            MenuToken = "_",
            MenuUrl = "https://delivery.example"
        };
    }
}
