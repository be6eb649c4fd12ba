// Stands for TMDbLib.Objects.General.Genre of the TMDbLib package (not served here).
using Newtonsoft.Json;

namespace TMDbLib.Objects.General
{
    public class Genre
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
