/*
 * Describes one series held in the local cache: its name, language, id and the paths of its
 * full-record file and banners file. SeriesWebsearcherWorker finds the entry whose RecordFile
 * matches a rebuilt cache path, and ThetvdbCachedSeriesParser opens RecordFile to read the series
 * and its episodes.
 */
namespace MovieMan.Model.Updater.Thetvdb
{
    public class ThetvdbCachedSeries
    {
        private string name;
        private string language;
        private string recordFile;
        private string bannersFile;
        private int id;

        public ThetvdbCachedSeries()
        {
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }

        /// <summary>
        /// This path is compared by plain string equality with the result of GetCachePath, so both
        /// must be built the same way.
        /// </summary>
        public string RecordFile
        {
            get
            {
                return recordFile;
            }
            set
            {
                recordFile = value;
            }
        }

        public string BannersFile
        {
            get
            {
                return bannersFile;
            }
            set
            {
                bannersFile = value;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
    }
}
