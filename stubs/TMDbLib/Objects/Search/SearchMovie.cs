// Stands for TMDbLib.Objects.Search.SearchMovie of the TMDbLib package (not served here): one
// result of TMDb's /search/movie.
using System;
using Newtonsoft.Json;

namespace TMDbLib.Objects.Search
{
    public class SearchMovie
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("original_title")]
        public string OriginalTitle { get; set; }

        /// <summary>
        /// Null when TMDb knows no date (it sends an empty string then).
        /// </summary>
        [JsonProperty("release_date")]
        public DateTime? ReleaseDate { get; set; }
    }
}
