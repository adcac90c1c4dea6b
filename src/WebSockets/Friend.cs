/*
 * Data for one friends-list entry from the server, mapped from lower-case JSON keys. The sync
 * reply carries an array of these, which goes to list storage.
 */
using Newtonsoft.Json;

namespace NorreNex.WebSockets
{
    public class Friend
    {
        [JsonProperty(PropertyName = "userid")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "nick")]
        public string Nick { get; set; }

        [JsonProperty(PropertyName = "online")]
        public bool Online { get; set; }

        [JsonProperty(PropertyName = "lastmsg")]
        public string LastMessage { get; set; }

        /// <summary>
        /// Ignore skips a null lasttimestamp, so the non-nullable int stays 0.
        /// </summary>
        [JsonProperty(PropertyName = "lasttimestamp", NullValueHandling = NullValueHandling.Ignore)]
        public int LastMessageDateTime { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }
    }
}
