/*
 * Tests how season, episode and series-name suggestions are read from file names and folder names,
 * for single files and for a whole folder. Also checks that a cached full series record and
 * banners file parse into series data and per-season episode arrays, and that episode ratings
 * parse the same under a German culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using MovieMan.Model.Updater;
using MovieMan.Model.Updater.Thetvdb;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J31/J32: season and episode suggestions, and series and episode data from TheTVDB's full record.</summary>
    public class SeriesTests
    {
        /// <summary>
        /// One series with pipe-delimited actor and genre lists and a rating of 85. It has a season
        /// 0 special, season 1 episodes numbered 1 and 3 with no 2, and one season 2 episode.
        /// </summary>
        private const string Record =
            "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<Data>\n" +
            "<Series><id>80348</id><Actors>|Zachary Levi||Yvonne Strahovski|</Actors><ContentRating>TV-PG</ContentRating>" +
            "<FirstAired>2007-09-24</FirstAired><Genre>|Action|Comedy|</Genre><IMDB_ID>tt0934814</IMDB_ID><Language>en</Language>" +
            "<Network>NBC</Network><Overview>A computer geek.</Overview><Rating>85</Rating><Runtime>60</Runtime>" +
            "<SeriesName>Chuck</SeriesName><Status>Ended</Status><lastupdated>1300000000</lastupdated></Series>\n" +
            "<Episode><id>1</id><EpisodeName>Special</EpisodeName><EpisodeNumber>1</EpisodeNumber><SeasonNumber>0</SeasonNumber></Episode>\n" +
            "<Episode><id>332179</id><Director>|Joseph McGinty Nichol|</Director><EpisodeName>Pilot</EpisodeName><EpisodeNumber>1</EpisodeNumber>" +
            "<FirstAired>2007-09-24</FirstAired><Rating>8.1</Rating><SeasonNumber>1</SeasonNumber><Writer>|Chris Fedak|Josh Schwartz|</Writer>" +
            "<filename>episodes/80348/332179.jpg</filename><seasonid>27985</seasonid><seriesid>80348</seriesid></Episode>\n" +
            "<Episode><id>332180</id><EpisodeName>Chuck Versus the Sizzling Shrimp</EpisodeName><EpisodeNumber>3</EpisodeNumber><SeasonNumber>1</SeasonNumber></Episode>\n" +
            "<Episode><id>400000</id><EpisodeName>Chuck Versus the First Date</EpisodeName><EpisodeNumber>1</EpisodeNumber><SeasonNumber>2</SeasonNumber></Episode>\n" +
            "</Data>";

        /// <summary>
        /// Only used as a path string for the suggestors; no test creates this folder.
        /// </summary>
        private static readonly string Show = Path.Combine(Path.GetTempPath(), "Series", "Lost");

        [Fact]
        public void SeasonEpisodeAndNameComeFromFileNameAndFolders()
        {
            var suggestor = new EpisodeDataSuggestor();
            // Season and episode are joined as "season/episode", with -1 standing for no number
            // found.
            Func<string, string> numbers = x => suggestor.SuggestSeason(x) + "/" + suggestor.SuggestEpisode(x);

            Assert.Equal("2/5", numbers(Path.Combine(Show, "Lost.S02E05.720p.mkv")));
            // The "3x07" in the file name wins over the "Season 1" folder.
            Assert.Equal("3/7", numbers(Path.Combine(Show, "Season 1", "lost - 3x07 - Title.avi")));
            // The file name gives only the episode, so the season comes from the folder.
            Assert.Equal("1/4", numbers(Path.Combine(Show, "Season 1", "Episode 4.avi")));
            // The German folder and file words are recognised like "Season" and "Episode".
            Assert.Equal("4/12", numbers(Path.Combine(Show, "Staffel 4", "Folge 12.avi")));
            // "1920x1080" is not read as season x episode, and "Extras" gives no season.
            Assert.Equal("-1/-1", numbers(Path.Combine(Show, "Extras", "1920x1080 clip.avi")));

            // With no title in the file name, the show folder supplies the series name.
            Assert.Equal("Lost", suggestor.SuggestSeriesName(Path.Combine(Show, "Season 1", "Episode 4.avi")).First().Suggestion);
            // The dotted title before s01e02 becomes a spaced name and ranks ahead of the parent
            // folder name.
            Assert.Equal(new[] { "The Big Bang Theory", "Downloads" },
                suggestor.SuggestSeriesName(Path.Combine(Show, "Downloads", "The.Big.Bang.Theory.s01e02.[720p].mkv")).Select(x => x.Suggestion));
        }

        [Fact]
        public void FolderOfEpisodesIsNumberedByComparedNamesAndChosenStructure()
        {
            // The Season 2 files are listed out of order, and the Extras files carry no numbers
            // and are listed b before a.
            string[] files =
            {
                Path.Combine(Show, "Season 2", "Lost - 10 - Ten.avi"), Path.Combine(Show, "Season 2", "Lost - 09 - Nine.avi"),
                Path.Combine(Show, "Extras", "b.avi"), Path.Combine(Show, "Extras", "a.avi")
            };
            var suggestor = new MultiEpisodeDataSuggestor();
            Func<string, string> numbers = x => suggestor.SuggestSeason(x) + "/" + suggestor.SuggestEpisode(x);

            // With None, each file gets the same result it would get alone.
            suggestor.InputForAccuracy(files, MultiEpisodeDataSuggestor.AdditionalParseInformation.None);
            Assert.Equal(new[] { "2/10", "2/9", "-1/-1", "-1/-1" }, files.Select(numbers));

            // With season folders and sorted episodes, numbered files keep their parsed numbers.
            // The unnumbered Extras files become season 1 and are numbered by sorted name, so
            // a.avi is 1 and b.avi is 2.
            suggestor.InputForAccuracy(files, MultiEpisodeDataSuggestor.AdditionalParseInformation.SeasonFoldersSortedEpisodes);
            Assert.Equal(new[] { "2/10", "2/9", "1/2", "1/1" }, files.Select(numbers));
        }

        [Fact]
        public void FullRecordParsesIntoSeriesAndEpisodes()
        {
            // A GUID folder under MovieManTests holds this run's files, and the finally block
            // deletes that GUID folder.
            string dir = Path.Combine(Path.GetTempPath(), "MovieManTests", Guid.NewGuid().ToString(), "Chuck");
            var cached = new ThetvdbCachedSeries { RecordFile = Path.Combine(dir, "en.FullRecord.xml"), BannersFile = Path.Combine(dir, "banners.xml") };
            try
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(cached.RecordFile, Record);
                File.WriteAllText(cached.BannersFile, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><Banners><Banner><id>1</id><BannerPath>fanart/original/80348-1.jpg</BannerPath><BannerType>fanart</BannerType></Banner></Banners>");
                // FromCachedSeries reads the record and banners files named by the cached series.
                var parser = ThetvdbCachedSeriesParser.FromCachedSeries(cached);

                var series = parser.Series;
                Assert.Equal(80348, series.Id);
                Assert.Equal("Chuck", series.Name);
                Assert.Equal(new[] { "Zachary Levi", "Yvonne Strahovski" }, series.Actors);
                Assert.Equal(new[] { "Action", "Comedy" }, series.Genres);
                Assert.Equal(new DateTime(2007, 9, 24), series.FirstAired);
                // The 85 stored in the record comes back as 8.5.
                Assert.Equal(8.5, series.Rating, 6);
                Assert.Equal("NBC", series.NetworkAired);

                // Episodes are indexed by season number, then by episode number minus one. Season
                // 0 has length 1, season 1 has length 3 because its highest number is 3, and
                // season 2 has length 1.
                Assert.Equal(new[] { 1, 3, 1 }, parser.Episodes.Select(x => x.Length));
                var pilot = parser.Episodes[1][0];
                Assert.Equal("Pilot", pilot.EpisodeName);
                Assert.Equal(new[] { "Chris Fedak", "Josh Schwartz" }, pilot.Writers);
                Assert.Equal("episodes/80348/332179.jpg", pilot.ImagePath);
                // Episode 2 of season 1 is absent, so its slot stays null.
                Assert.Null(parser.Episodes[1][1]);
                Assert.Equal("Chuck Versus the Sizzling Shrimp", parser.Episodes[1][2].EpisodeName);
                Assert.Equal("Chuck Versus the First Date", parser.Episodes[2][0].EpisodeName);

                // Cutting the record at the first Episode tag leaves only the series element. It
                // still parses, with an empty episode list.
                File.WriteAllText(cached.RecordFile, Record.Substring(0, Record.IndexOf("<Episode>")) + "</Data>");
                parser = ThetvdbCachedSeriesParser.FromCachedSeries(cached);
                Assert.Equal("Chuck", parser.Series.Name);
                Assert.Empty(parser.Episodes);
            }
            finally
            {
                if (Directory.Exists(dir))
                {
                    // Deleting the parent of dir removes the GUID folder and everything below it.
                    Directory.Delete(Path.GetDirectoryName(dir), true);
                }
            }
        }

        [Fact]
        public void EpisodeRatingReadsTheSameUnderGermanCulture()
        {
            // The thread's culture is saved and restored in finally, so later tests on this thread
            // keep their culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as decimal separator, so "8.3" must be read independently of
                // the current culture to give 8.3.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var document = new XmlDocument();
                document.LoadXml("<Episode><Rating>8.3</Rating></Episode>");
                Assert.Equal(8.3, XmlEpisode.FromXml(document.DocumentElement).Rating, 6);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
