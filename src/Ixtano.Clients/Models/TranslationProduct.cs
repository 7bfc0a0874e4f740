/*
 * Internal model pairing a Translation title with an untyped desc value, bound from the title and
 * desc keys.
 */
using Newtonsoft.Json;

namespace Clients.Ixtano.Models
{
    internal class TranslationProduct
    {
        [JsonProperty("title")]
        public Translation Title { get; set; }

        [JsonProperty("desc")]
        public object Desc { get; set; }
    }
}
