using System;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// One movie a TMDb name search found. Id is TMDb's movie id as text.
    /// </summary>
    public class MovieWebsearchResult
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string OriginalName { get; set; }

        /// <summary>
        /// Null when TMDb knows no release date.
        /// </summary>
        public DateTime? Released { get; set; }

        /// <summary>
        /// Set by the worker when it chooses the result itself, or by the user. The first
        /// selected result in list order is the one whose details are downloaded.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// The name with its year, e.g. "Alien (1979)", so same-named movies can be told apart
        /// in a list.
        /// </summary>
        public override string ToString()
        {
            return Released.HasValue ? string.Format("{0} ({1})", Name, Released.Value.Year) : Name;
        }
    }
}
