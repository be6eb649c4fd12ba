// Stands for TMDbLib.Objects.General.Video and ResultContainer<T> of the TMDbLib package (not
// served here): the videos TMDb lists for a movie, e.g. a trailer on YouTube.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TMDbLib.Objects.General
{
    public class ResultContainer<T>
    {
        [JsonProperty("results")]
        public List<T> Results { get; set; }
    }

    public class Video
    {
        /// <summary>
        /// The video's id on its site, e.g. the v= part of a YouTube address.
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("site")]
        public string Site { get; set; }

        /// <summary>
        /// "Trailer", "Teaser", "Clip" ...
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
