// Stands for TMDbLib.Objects.General.TMDbConfig and ConfigImageTypes of the TMDbLib package (not
// served here): the answer of TMDb's /configuration, read from JSON and stored by MovieMan with
// XmlSerializer, so public parameterless constructors and get/set properties.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TMDbLib.Objects.General
{
    public class TMDbConfig
    {
        [JsonProperty("images")]
        public ConfigImageTypes Images { get; set; }
    }

    /// <summary>
    /// Where TMDb's images are served and in which sizes ("w92" ... "original", small to large).
    /// </summary>
    public class ConfigImageTypes
    {
        [JsonProperty("base_url")]
        public string BaseUrl { get; set; }

        [JsonProperty("secure_base_url")]
        public string SecureBaseUrl { get; set; }

        [JsonProperty("backdrop_sizes")]
        public List<string> BackdropSizes { get; set; }

        [JsonProperty("poster_sizes")]
        public List<string> PosterSizes { get; set; }
    }
}
