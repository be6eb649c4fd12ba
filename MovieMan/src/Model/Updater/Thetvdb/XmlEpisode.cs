namespace MovieMan.Model.Updater.Thetvdb
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    /// <summary>
    /// Defines a results episode as found via the Api.
    /// </summary>
    public class XmlEpisode
    {
        /// <summary>Initializes a new instance of the <see cref="XmlEpisode"/> class.</summary>
        private XmlEpisode()
        {
            // The constructor is private, so instances come only from FromXml. The lists start
            // empty so that AddRange in FromXml never meets null.
            this.Directors = new List<string>();
            this.Guests = new List<string>();
            this.Writers = new List<string>();
        }

        /// <summary>
        /// Gets or sets an array of directors for the episode.
        /// </summary>
        public List<string> Directors { get; set; }

        /// <summary>
        /// Gets or sets the episodes name.
        /// </summary>
        public string EpisodeName { get; set; }

        /// <summary>
        /// Gets or sets the episode number inside the season.
        /// </summary>
        public int EpisodeNumber { get; set; }

        /// <summary>
        /// Gets or sets UTC-time the episode was first aired at.
        /// </summary>
        public DateTime FirstAired { get; set; }

        /// <summary>
        /// Gets or sets an array of guests appearing in that episode.
        /// </summary>
        public List<string> Guests { get; set; }

        /// <summary>
        /// Gets or sets the episode id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the image path for the episode’s preview image if any.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Gets or sets the episodes imdb id.
        /// </summary>
        public string ImdbId { get; set; }

        /// <summary>
        /// Gets or sets an overview of the episode.
        /// </summary>
        public string Overview { get; set; }

        /// <summary>
        /// Gets or sets the episodes production id.
        /// </summary>
        public string ProductionCode { get; set; }

        /// <summary>
        /// Gets or sets the episodes rating.
        /// </summary>
        public double Rating { get; set; }

        /// <summary>
        /// Gets or sets the episodes season id.
        /// </summary>
        public string SeasonId { get; set; }

        /// <summary>
        /// Gets or sets the season number the episode appeared in.
        /// </summary>
        public int SeasonNumber { get; set; }

        /// <summary>
        /// Gets or sets the episodes series id.
        /// </summary>
        public string SeriesId { get; set; }

        /// <summary>
        /// Gets or sets a list of writers of the episode.
        /// </summary>
        public List<string> Writers { get; set; }

        /// <summary>
        /// Parses the xml file for the episode.
        /// </summary>
        /// <param name="element">The xml element.</param>
        /// <returns>A <see cref="XmlEpisode"/> object.</returns>
        public static XmlEpisode FromXml(XmlElement element)
        {
            var episode = new XmlEpisode();
            // Every child node must be an element: a text or comment child fails the cast and
            // throws. Names are matched case-insensitively, and names not listed are skipped
            // without notice.
            foreach (XmlElement property in element.ChildNodes)
            {
                switch (property.Name.ToLower())
                {
                    case "id":
                        episode.Id = property.InnerText;
                        break;

                    case "director":
                        // Names are pipe-separated, and empty entries from doubled or edge pipes
                        // are dropped, so "|A||B|" adds "A" and "B". A repeated element appends
                        // rather than replaces, and duplicates are kept.
                        episode.Directors.AddRange(property.InnerText.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                        break;

                    case "episodenumber":
                        // -1 marks a missing episode number; non-numeric text throws a
                        // FormatException.
                        episode.EpisodeNumber = !string.IsNullOrEmpty(property.InnerText) ? Convert.ToInt32(property.InnerText) : -1;
                        break;

                    case "episodename":
                        episode.EpisodeName = property.InnerText;
                        break;

                    case "firstaired":
                        // An empty date leaves FirstAired at DateTime.MinValue. Non-empty text
                        // must match "yyyy-MM-dd" exactly, otherwise it throws.
                        if (!string.IsNullOrEmpty(property.InnerText))
                        {
                            episode.FirstAired = DateTime.ParseExact(property.InnerText, "yyyy-MM-dd", null);
                        }

                        break;
                    case "gueststars":
                        episode.Guests.AddRange(property.InnerText.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                        break;

                    case "imdb_id":
                        episode.ImdbId = property.InnerText;
                        break;

                    case "overview":
                        episode.Overview = property.InnerText;
                        break;

                    case "productioncode":
                        episode.ProductionCode = property.InnerText;
                        break;

                    case "rating":
                        // A missing episode rating is stored as -1.0, whereas the series parser
                        // uses NaN for the same case.
                        episode.Rating = !string.IsNullOrEmpty(property.InnerText) ? Convert.ToDouble(property.InnerText, CultureInfo.InvariantCulture) : -1.0d;
                        break;

                    case "seasonnumber":
                        // -1 marks a missing season number, the same marker as for the episode
                        // number.
                        episode.SeasonNumber = !string.IsNullOrEmpty(property.InnerText) ? Convert.ToInt32(property.InnerText) : -1;
                        break;

                    case "writer":
                        episode.Writers.AddRange(property.InnerText.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                        break;

                    case "filename":
                        episode.ImagePath = property.InnerText;
                        break;
                    case "seriesid":
                        episode.SeriesId = property.InnerText;
                        break;
                    case "seasonid":
                        episode.SeasonId = property.InnerText;
                        break;
                }
            }

            return episode;
        }
    }
}
