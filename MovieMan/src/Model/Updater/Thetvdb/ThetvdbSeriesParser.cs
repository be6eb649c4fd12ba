/*
 * Turns one TheTVDB series XML element into a Series by matching each child element's lower-cased
 * name to a property and skipping names it does not know. List values are split on pipes. Empty
 * numeric or date values become markers: -1, DateTime.MinValue or NaN. Image names are prefixed
 * with the banner mirror's path from ThetvdbMirrorProvider, so the first image field can load the
 * mirror list over the network.
 */
namespace MovieMan.Model.Updater.Thetvdb
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Xml;

    /// <summary>
    /// Contains members and methods to parse an xml file into an appropriate object.
    /// </summary>
    public class ThetvdbSeriesParser
    {
        #region Public Methods and Operators

        /// <summary>
        /// Parses an <see cref="XmlElement"/> into a <see cref="Series"/> object.
        /// </summary>
        /// <param name="seriesElement">The series element.</param>
        /// <returns>A <see cref="Series"/> object.</returns>
        public Series Parse(XmlElement seriesElement)
        {
            var show = new Series();
            // Each child must be an element, because the loop casts every child node to
            // XmlElement; a text or comment child throws InvalidCastException.
            foreach(XmlElement property in seriesElement)
            {
                // Lower-casing makes matching case-insensitive, so "SeriesName" and "seriesname"
                // reach the same case.
                switch(property.Name.ToLower())
                {
                    case "id":
                        // An empty id gives -1, while non-numeric text throws FormatException out
                        // of Parse, since nothing here catches it.
                        show.Id = !string.IsNullOrEmpty(property.InnerText) ? Convert.ToInt32(property.InnerText) : -1;
                        break;

                    case "actors":
                        // RemoveEmptyEntries drops empty pieces, so "|A||B|" adds only A and B;
                        // names are appended to whatever Actors already holds.
                        foreach(string actor in property.InnerText.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            show.Actors.Add(actor);
                        }

                        break;

                    case "contentrating":
                        show.Certification = property.InnerText;
                        break;

                    case "firstaired":
                        // Only the exact yyyy-MM-dd form parses; an empty value is stored as
                        // DateTime.MinValue to mean unknown.
                        show.FirstAired = (!string.IsNullOrEmpty(property.InnerText))
                                              ? System.DateTime.ParseExact(property.InnerText, "yyyy-MM-dd", null)
                                              : DateTime.MinValue;
                        break;

                    case "genre":
                        foreach(string genre in property.InnerText.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            show.Genres.Add(genre);
                        }

                        break;

                    case "imdb_id":
                        show.ImdbId = property.InnerText;
                        break;

                    case "network":
                        show.NetworkAired = property.InnerText;
                        break;

                    case "overview":
                        show.Overview = property.InnerText;
                        break;

                    case "rating":
                        if(string.IsNullOrEmpty(property.InnerText))
                        {
                            // NaN marks a missing rating, unlike the -1 used for missing ids.
                            show.Rating = double.NaN;
                            break;
                        }

                        // The invariant culture makes "8.5" parse the same under any system
                        // locale.
                        double rating = Convert.ToDouble(property.InnerText, CultureInfo.InvariantCulture);
                        // Scales the rating into the range 0 to 10, for example 85 becomes 8.5 and
                        // 850 becomes 85 and then 8.5, while exactly 10 stays 10.
                        while(rating > 10)
                        {
                            rating = rating / 10;
                        }

                        show.Rating = rating;
                        break;

                    case "runtime":
                        show.Runtime = property.InnerText;
                        break;

                    case "status":
                        show.Status = property.InnerText;
                        break;

                    case "seriesname":
                        show.Name = property.InnerText;
                        break;

                    case "lastupdated":
                        // Convert.ToInt32 throws OverflowException for values beyond the int
                        // range.
                        show.LastUpdate = (!string.IsNullOrEmpty(property.InnerText))
                                              ? Convert.ToInt32(property.InnerText)
                                              : -1;
                        break;

                    case "banner":
                        show.BannerWebPath = GetBannerPath(property.InnerText);
                        break;

                    case "fanart":
                        show.FanartWebPath = GetBannerPath(property.InnerText);
                        break;

                    case "poster":
                        show.PosterWebPath = GetBannerPath(property.InnerText);
                        break;

                    default:
                        Debug.WriteLine("unknown series prop: " + property.Name);
                        // Inside the loop, continue just moves on to the next child, as break
                        // would.
                        continue;
                }
            }

            return show;
        }

        #endregion

        /// <summary>
        /// Gives the image's address on the banner mirror, or null without a mirror list, so a
        /// cached record still parses when TheTVDB is unreachable.
        /// </summary>
        private static string GetBannerPath(string path)
        {
            // Takes the first mirror whose type mask contains the Banner bit; if the list has not
            // loaded yet, GetMirror tries to load it again, so every call can reach the network
            // until a load succeeds.
            ThetvdbMirror mirror = ThetvdbMirrorProvider.Current.GetMirror(ThetvdbMirrorType.Banner);
            // For "posters/1.jpg" the result is the mirror path followed by
            // "/banners/posters/1.jpg".
            return mirror == null ? null : mirror.Path + "/banners/" + path;
        }
    }
}
