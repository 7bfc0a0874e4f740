/*
 * Response envelope: the data array becomes Products, together with the server's message and a
 * success flag. It is internal to this assembly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models
{
    internal class ProductsData
    {
        [JsonProperty("data")]
        public List<Product> Products { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("success")]
        public bool Success { get; set; }
    }
}
