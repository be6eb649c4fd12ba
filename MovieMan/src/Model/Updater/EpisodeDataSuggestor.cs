using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Guesses the series name, season and episode of one episode file from its file name and
    /// folders. Recognised forms are "S01E02" and "1x02" in the file name, "E02", "Episode 2" or
    /// "Folge 2" for the episode alone, and season folders such as "Season 1", "Staffel 1", "S01"
    /// or "1". A number that cannot be found is -1, the updater's "not chosen" value.
    /// </summary>
    public class EpisodeDataSuggestor
    {
        /// <summary>
        /// The text before a season and episode marker in the file name, the likeliest name.
        /// </summary>
        private const double FileNameAccuracy = 0.9;
        /// <summary>
        /// The folder above a season folder.
        /// </summary>
        private const double SeriesFolderAccuracy = 0.8;
        /// <summary>
        /// The file's own folder when it is no season folder; it may be any collecting folder.
        /// </summary>
        private const double ParentFolderAccuracy = 0.5;
        /// <summary>
        /// The whole cleaned file name when it holds no marker.
        /// </summary>
        private const double PlainFileNameAccuracy = 0.4;

        /// <summary>
        /// Season and episode in the file name, tried in this order: "S01E02" (also "s1.e2"), then
        /// "1x02". The look-arounds keep resolutions like "1920x1080" out.
        /// </summary>
        private static readonly Regex[] SeasonEpisodePatterns =
        {
            new Regex(@"(?<![a-z])s(?<season>\d{1,2})[ ._-]?e(?<episode>\d{1,3})(?!\d)", RegexOptions.IgnoreCase),
            new Regex(@"(?<![\da-z])(?<season>\d{1,2})x(?<episode>\d{1,3})(?!\d)", RegexOptions.IgnoreCase)
        };

        /// <summary>
        /// An episode number alone: "E02", "Ep 2", "Episode 2", "Folge 2".
        /// </summary>
        private static readonly Regex EpisodePattern =
            new Regex(@"(?<![a-z])(e|ep|episode|folge)[ ._-]?(?<episode>\d{1,3})(?!\d)", RegexOptions.IgnoreCase);

        /// <summary>
        /// A folder holding one season: "Season 1", "Staffel 01", "S1" or just "1".
        /// </summary>
        private static readonly Regex SeasonFolderPattern =
            new Regex(@"^((season|staffel|s)[ ._-]?)?(?<season>\d{1,2})$", RegexOptions.IgnoreCase);

        private static readonly Regex BracketsPattern = new Regex(@"\[[^\]]*\]|\([^)]*\)|\{[^}]*\}");

        /// <summary>
        /// Suggests series names for the item's file, best first.
        /// </summary>
        public NameSuggestions SuggestSeriesName(UpdateItem item)
        {
            return SuggestSeriesName(item.Data.File);
        }

        /// <summary>
        /// Suggests the season of the item's file, or -1.
        /// </summary>
        public int SuggestSeason(UpdateItem item)
        {
            return SuggestSeason(item.Data.File);
        }

        /// <summary>
        /// Suggests the episode number of the item's file, or -1.
        /// </summary>
        public int SuggestEpisode(UpdateItem item)
        {
            return SuggestEpisode(item.Data.File);
        }

        /// <summary>
        /// Suggests series names from the file name and the folders above it, best first and each
        /// name once (ignoring case).
        /// </summary>
        /// <param name="file">Full path of the episode file.</param>
        public NameSuggestions SuggestSeriesName(string file)
        {
            NameSuggestions suggestions = new NameSuggestions();
            string name = Path.GetFileNameWithoutExtension(file);
            Match marker = MatchSeasonEpisode(name);
            if (marker == null)
            {
                marker = EpisodePattern.Match(name);
            }

            if (marker.Success)
            {
                suggestions.Add(new NameSuggestion(CleanName(name.Substring(0, marker.Index)), FileNameAccuracy));
            }

            string folder = Path.GetDirectoryName(file);
            string folderName = Path.GetFileName(folder);
            if (SeasonFolderPattern.IsMatch(folderName ?? string.Empty))
            {
                suggestions.Add(new NameSuggestion(CleanName(Path.GetFileName(Path.GetDirectoryName(folder))), SeriesFolderAccuracy));
            }
            else
            {
                suggestions.Add(new NameSuggestion(CleanName(folderName), ParentFolderAccuracy));
            }

            if (!marker.Success)
            {
                suggestions.Add(new NameSuggestion(CleanName(name), PlainFileNameAccuracy));
            }

            return new NameSuggestions(suggestions
                .Where(x => !string.IsNullOrEmpty(x.Suggestion))
                .GroupBy(x => x.Suggestion.ToLowerInvariant())
                .Select(x => x.OrderByDescending(y => y.Accuracy).First())
                .OrderByDescending(x => x.Accuracy));
        }

        /// <summary>
        /// Suggests the season from a season and episode marker in the file name, or else from a
        /// season folder the file lies in.
        /// </summary>
        /// <param name="file">Full path of the episode file.</param>
        /// <returns>The season, or -1.</returns>
        public int SuggestSeason(string file)
        {
            Match marker = MatchSeasonEpisode(Path.GetFileNameWithoutExtension(file));
            if (marker != null)
            {
                return int.Parse(marker.Groups["season"].Value);
            }

            return SeasonOfFolder(Path.GetDirectoryName(file));
        }

        /// <summary>
        /// Suggests the episode number from a season and episode marker or an episode marker in
        /// the file name.
        /// </summary>
        /// <param name="file">Full path of the episode file.</param>
        /// <returns>The episode number, or -1.</returns>
        public int SuggestEpisode(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Match marker = MatchSeasonEpisode(name) ?? EpisodePattern.Match(name);
            return marker.Success ? int.Parse(marker.Groups["episode"].Value) : -1;
        }

        /// <summary>
        /// Gives the season a folder's name stands for, as in "Season 1" or "Staffel 1".
        /// </summary>
        /// <param name="folder">Full path of the folder.</param>
        /// <returns>The season, or -1 if the name is no season folder name.</returns>
        public int SeasonOfFolder(string folder)
        {
            Match match = SeasonFolderPattern.Match(Path.GetFileName(folder) ?? string.Empty);
            return match.Success ? int.Parse(match.Groups["season"].Value) : -1;
        }

        /// <returns>The first successful season and episode match, or null.</returns>
        private static Match MatchSeasonEpisode(string name)
        {
            return SeasonEpisodePatterns.Select(x => x.Match(name)).FirstOrDefault(x => x.Success);
        }

        /// <summary>
        /// Makes a searchable name: drops bracketed parts such as "[720p]" or "(2004)", turns dots
        /// and underscores into spaces and trims separators at the ends.
        /// </summary>
        private static string CleanName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            name = BracketsPattern.Replace(name, " ").Replace('.', ' ').Replace('_', ' ');
            return Regex.Replace(name, @"\s+", " ").Trim(' ', '-');
        }
    }
}
