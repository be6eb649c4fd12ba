// Stands for TMDbLib.Objects.General.ImagesWithId and ImageData of the TMDbLib package (not served
// here): the answer of TMDb's /movie/{id}/images.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TMDbLib.Objects.General
{
    public class ImagesWithId
    {
        [JsonProperty("backdrops")]
        public List<ImageData> Backdrops { get; set; }

        [JsonProperty("posters")]
        public List<ImageData> Posters { get; set; }
    }

    public class ImageData
    {
        /// <summary>
        /// The image's path below the configured base address and size, e.g. "/abc.jpg".
        /// </summary>
        [JsonProperty("file_path")]
        public string FilePath { get; set; }

        [JsonProperty("vote_average")]
        public double VoteAverage { get; set; }
    }
}
