/*
 * Holds one application's identity, name, timestamp and allowed services, stored as combinable
 * flags.
 */
using Newtonsoft.Json;
using System;
using Evvinor.AuthServer.Enums.Application;

namespace Evvinor.AuthServer.Application.Models
{
    public class ApplicationObject
    {
        public long ID { get; set; }

        public string Nome { get; set; }

        /// <summary>
        /// JsonProperty lets Newtonsoft.Json call the internal setter, so deserialization fills
        /// AppId and Secret while code outside the assembly cannot set them.
        /// </summary>
        [JsonProperty]
        public string AppId { get; internal set; }

        [JsonProperty]
        public string Secret { get; internal set; }

        public AllowedServices Servicos { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
