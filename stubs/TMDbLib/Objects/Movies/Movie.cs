// Stands for TMDbLib.Objects.Movies.Movie and MovieMethods of the TMDbLib package (not served
// here): the answer of TMDb's /movie/{id}, with credits and videos when they are asked for.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMDbLib.Objects.General;

namespace TMDbLib.Objects.Movies
{
    /// <summary>
    /// Parts appended to a movie request.
    /// </summary>
    [Flags]
    public enum MovieMethods
    {
        Undefined = 0,
        Credits = 1,
        Videos = 2
    }

    public class Movie
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("imdb_id")]
        public string ImdbId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("original_title")]
        public string OriginalTitle { get; set; }

        [JsonProperty("overview")]
        public string Overview { get; set; }

        [JsonProperty("tagline")]
        public string Tagline { get; set; }

        /// <summary>
        /// Null when TMDb knows no date.
        /// </summary>
        [JsonProperty("release_date")]
        public DateTime? ReleaseDate { get; set; }

        [JsonProperty("homepage")]
        public string Homepage { get; set; }

        [JsonProperty("popularity")]
        public double Popularity { get; set; }

        [JsonProperty("revenue")]
        public long Revenue { get; set; }

        [JsonProperty("vote_average")]
        public double VoteAverage { get; set; }

        [JsonProperty("genres")]
        public List<Genre> Genres { get; set; }

        [JsonProperty("production_companies")]
        public List<ProductionCompany> ProductionCompanies { get; set; }

        [JsonProperty("production_countries")]
        public List<ProductionCountry> ProductionCountries { get; set; }

        /// <summary>
        /// Only filled when MovieMethods.Credits was asked for.
        /// </summary>
        [JsonProperty("credits")]
        public Credits Credits { get; set; }

        /// <summary>
        /// Only filled when MovieMethods.Videos was asked for.
        /// </summary>
        [JsonProperty("videos")]
        public ResultContainer<Video> Videos { get; set; }
    }

    public class ProductionCompany
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class ProductionCountry
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
