// Stands for TMDbLib.Objects.Movies.Credits, Cast and Crew of the TMDbLib package (not served
// here): the credits part of a TMDb movie answer.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TMDbLib.Objects.Movies
{
    public class Credits
    {
        [JsonProperty("cast")]
        public List<Cast> Cast { get; set; }

        [JsonProperty("crew")]
        public List<Crew> Crew { get; set; }
    }

    public class Cast
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class Crew
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// "Directing", "Production", "Writing", "Sound", "Camera", "Editing" ...
        /// </summary>
        [JsonProperty("department")]
        public string Department { get; set; }
    }
}
