// Stands for TMDbLib.Objects.General.SearchContainer<T> of the TMDbLib package (not served here):
// one page of a TMDb search answer.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TMDbLib.Objects.General
{
    public class SearchContainer<T>
    {
        [JsonProperty("results")]
        public List<T> Results { get; set; }
    }
}
