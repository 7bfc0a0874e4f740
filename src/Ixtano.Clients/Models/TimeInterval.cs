/*
 * Weekly schedule in which each day is a list of strings bound by its lowercase JSON key, so the
 * order in which the properties are declared does not matter. Days absent from the JSON stay null,
 * and the exceptions value is kept untyped.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.Ixtano.Models
{
    public class TimeInterval
    {
        [JsonProperty("monday")]
        public List<string> Monday { get; set; }

        [JsonProperty("thursday")]
        public List<string> Thursday { get; set; }

        [JsonProperty("saturday")]
        public List<string> Saturday { get; set; }

        [JsonProperty("wednesday")]
        public List<string> Wednesday { get; set; }

        [JsonProperty("friday")]
        public List<string> Friday { get; set; }

        [JsonProperty("sunday")]
        public List<string> Sunday { get; set; }

        [JsonProperty("tuesday")]
        public List<string> Tuesday { get; set; }

        [JsonProperty("exceptions")]
        public object Exceptions { get; set; }
    }
}
