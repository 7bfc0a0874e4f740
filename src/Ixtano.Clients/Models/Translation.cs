/*
 * Pair of texts read from the ru and uz keys, used for organization titles and descriptions.
 */
using Newtonsoft.Json;

namespace Clients.Ixtano.Models
{
    public sealed class Translation
    {
        [JsonProperty("ru")]
        public string Ru { get; set; }

        [JsonProperty("uz")]
        public string Uz { get; set; }
    }
}
