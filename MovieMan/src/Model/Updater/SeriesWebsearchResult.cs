/*
 * Holds one series hit from the name search: its id, display name and language come from the
 * search XML, and IsSelected marks the hit the user chose. SeriesWebsearcherWorker takes the first
 * selected hit, puts its Id into the detail URL and uses its language code to pick the archive
 * entry to cache.
 */
namespace MovieMan.Model.Updater
{
    public class SeriesWebsearchResult
    {
        private string name;
        private string id;
        private Thetvdb.ThetvdbLanguage language;
        private bool isSelected;

        public SeriesWebsearchResult()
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

        public string Id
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

        public Thetvdb.ThetvdbLanguage Language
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

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }
    }
}
