using System.Collections.Generic;
using MovieMan.Model.Updater.Thetvdb;

namespace MovieMan.ViewModel
{
    /// <summary>
    /// The season is itself the episode list; Number is kept apart and is never checked against the
    /// episodes.
    /// </summary>
    public class SeasonViewModel : List<MovieMan.Model.Updater.Thetvdb.XmlEpisode>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeasonViewModel" /> class that 
        /// is empty.
        /// </summary>
        /// <param name="season">The number of the season episodes.</param>
        public SeasonViewModel(int season)
        {
            Number = season;
        }
 
        /// <summary>
        /// Initializes a new instance of the <see cref="SeasonViewModel" /> class that 
        /// contains the specified episodes.
        /// </summary>
        /// <param name="season">The number of the season episodes.</param>
        /// <param name="items">The <see cref="T:System.Collections.Generic.IEnumerable`1" /> whose elements are copied to the new list.</param>
        public SeasonViewModel(int season, IEnumerable<XmlEpisode> items) : base(items)
        {
            // The base constructor copies items, so later changes to the source don't reach this
            // list; null items throws ArgumentNullException.
            Number = season;
        }
 
        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        public int Number { get; set; }
    }
}
