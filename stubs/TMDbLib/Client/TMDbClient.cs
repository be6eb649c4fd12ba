// Stands for TMDbLib.Client.TMDbClient of the TMDbLib package (not served here). Only the members
// MovieMan calls, written from its callers: each request goes to the TMDb v3 API at the host the
// client is given, https://{baseUrl}/3/...?api_key=..., and the JSON answer is read with
// Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Movies;
using TMDbLib.Objects.Search;

namespace TMDbLib.Client
{
    /// <summary>
    /// Talks to the TMDb v3 API. The image configuration must be fetched (GetConfig) or set
    /// (SetConfig) before GetImageUrl can build image addresses.
    /// </summary>
    public class TMDbClient
    {
        private static readonly HttpClient Http = new HttpClient();

        private readonly string apiKey;
        private readonly string apiBase;

        /// <param name="apiKey">The TMDb API key, sent as api_key with every request.</param>
        /// <param name="useSsl">Whether the API is reached through https rather than http.</param>
        /// <param name="baseUrl">The API host, with a port if it needs one, e.g. "api.themoviedb.org".</param>
        public TMDbClient(string apiKey, bool useSsl, string baseUrl)
        {
            this.apiKey = apiKey;
            apiBase = (useSsl ? "https://" : "http://") + baseUrl + "/3/";
        }

        /// <summary>
        /// The image configuration last fetched or set; null until then.
        /// </summary>
        public TMDbConfig Config { get; private set; }

        public bool HasConfig
        {
            get { return Config != null; }
        }

        /// <summary>
        /// Fetches the configuration (image base addresses and sizes) and keeps it as Config.
        /// </summary>
        public TMDbConfig GetConfig()
        {
            Config = Request<TMDbConfig>("configuration", null).Result;
            return Config;
        }

        public void SetConfig(TMDbConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// Builds the address of an image: the configured base address, the size name and the
        /// image's file path, e.g. https://image.tmdb.org/t/p/w500/abc.jpg.
        /// </summary>
        public Uri GetImageUrl(string size, string filePath, bool useSsl)
        {
            if (!HasConfig)
            {
                throw new InvalidOperationException("The TMDb configuration has to be fetched or set first.");
            }

            string baseAddress = useSsl ? Config.Images.SecureBaseUrl : Config.Images.BaseUrl;
            return new Uri(baseAddress + size + filePath);
        }

        /// <summary>
        /// Gets the posters and backdrops TMDb has for a movie.
        /// </summary>
        public Task<ImagesWithId> GetMovieImagesAsync(int movieId)
        {
            return Request<ImagesWithId>("movie/" + movieId.ToString(CultureInfo.InvariantCulture) + "/images", null);
        }

        /// <summary>
        /// Searches movies by title. The language (an ISO 639-1 code such as "de") chooses the
        /// language of titles and overviews; null or empty leaves it to TMDb.
        /// </summary>
        public Task<SearchContainer<SearchMovie>> SearchMovieAsync(string query, string language = null)
        {
            var parameters = new Dictionary<string, string> { { "query", query } };
            if (!string.IsNullOrEmpty(language))
            {
                parameters.Add("language", language);
            }

            return Request<SearchContainer<SearchMovie>>("search/movie", parameters);
        }

        /// <summary>
        /// Gets a movie's details in the given language, with the parts named by extraMethods
        /// (credits, videos) appended to the same request.
        /// </summary>
        public Task<Movie> GetMovieAsync(int movieId, string language, MovieMethods extraMethods = MovieMethods.Undefined)
        {
            var parameters = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(language))
            {
                parameters.Add("language", language);
            }

            var appended = new List<string>();
            if ((extraMethods & MovieMethods.Credits) == MovieMethods.Credits)
            {
                appended.Add("credits");
            }
            if ((extraMethods & MovieMethods.Videos) == MovieMethods.Videos)
            {
                appended.Add("videos");
            }
            if (appended.Count > 0)
            {
                parameters.Add("append_to_response", string.Join(",", appended));
            }

            return Request<Movie>("movie/" + movieId.ToString(CultureInfo.InvariantCulture), parameters);
        }

        /// <summary>
        /// Sends one GET request and reads the JSON answer. A status other than success throws
        /// HttpRequestException (inside the task).
        /// </summary>
        private async Task<T> Request<T>(string path, IDictionary<string, string> parameters)
        {
            string query = "api_key=" + Uri.EscapeDataString(apiKey);
            if (parameters != null)
            {
                query += string.Concat(parameters.Select(x => "&" + x.Key + "=" + Uri.EscapeDataString(x.Value)));
            }

            using (HttpResponseMessage response = await Http.GetAsync(apiBase + path + "?" + query).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(json);
            }
        }
    }
}
