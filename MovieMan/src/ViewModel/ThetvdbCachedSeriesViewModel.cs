/*
 * Wraps a cached series and parses it lazily. The first read of Seasons or Series runs the parser
 * once and appends one SeasonViewModel per entry of the parser's Episodes array to the list
 * created in the constructor. Later reads reuse both the parser and that list.
 */
using System.Collections.Generic;
using System.Windows;
using MovieMan.Model;
using MovieMan.Model.Updater.Thetvdb;

namespace MovieMan.ViewModel
{
    public class ThetvdbCachedSeriesViewModel
    {
        private readonly ThetvdbCachedSeries series;
        /// <summary>
        /// Null means the series has not been parsed yet. Both getters check it, so parsing happens
        /// at most once.
        /// </summary>
        private ThetvdbCachedSeriesParser parser;
        private List<SeasonViewModel> seasons;

        public ThetvdbCachedSeriesViewModel(ThetvdbCachedSeries series)
        {
            this.series = series;
            // An empty list is created up front because Parse appends to it rather than replacing
            // it.
            Seasons = new List<SeasonViewModel>();
        }

        public List<SeasonViewModel> Seasons
        {
            get
            {
                if (parser == null)
                {
                    Parse();
                }
                return seasons;
            }
            private set
            {
                seasons = value;
            }
        }

        public ThetvdbCachedSeries CachedSeries
        { get { return series; } }

        public Series Series
        {
            get
            {
                if (parser == null) { Parse(); }
                return parser.Series;
            }
        }

        private void Parse()
        {
            parser = ThetvdbCachedSeriesParser.FromCachedSeries(series);

            // Each element of Episodes becomes one SeasonViewModel, which receives the element's
            // array index.
            for (int i = 0; i < parser.Episodes.Length; i++)
            {
                seasons.Add(new SeasonViewModel(i, parser.Episodes[i]));
            }
        }
    }
}
