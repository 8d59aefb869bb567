/*
 * Envelope for API replies with data, message, numeric status code and success flag, each mapped
 * to a JSON key of the same name.
 */
using Newtonsoft.Json;

namespace Evvinor.AuthServer.Application.Models
{
    internal struct ApplicationApiResponse
    {
        [JsonProperty("Data")]
        public object Data { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("StatusCode")]
        public long StatusCode { get; set; }

        [JsonProperty("Success")]
        public bool Success { get; set; }
    }
}
