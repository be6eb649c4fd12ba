/*
 * URL templates whose angle-bracket tokens callers fill with string.Replace, plus the key put into
 * the apikey token; ImagePathFront has the image path appended after it.
 */
namespace MovieMan.Model.Updater.Thetvdb
{
    public class ThetvdbConstants
    {
        public const string MirrorsUrl = "http://www.thetvdb.com/api/<apikey>/mirrors.xml";
        public const string SeriesSearchUrl = "<mirrorpath>/api/GetSeries.php?seriesname=<seriesname>&language=<language>";
        public const string SeriesDetailUrl = "<mirrorpath>/api/<apikey>/series/<seriesid>/all/<language>.zip";
        public const string ApiKey = "YOUR_THETVDB_API_KEY";
        public const string ImagePathFront = "<mirrorpath>/banners/";
    }
}
