/*
 * Response envelope: the data array is deserialized into Organizations, alongside a numeric status
 * and a success flag. It is internal to this assembly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models
{
    internal sealed class OrganizationData
    {
        [JsonProperty("data")]
        public List<Organization> Organizations { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("success")]
        public bool Success { get; set; }
    }
}
