using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Guesses season and episode for a whole set of episode files of one series. Each file is
    /// first read on its own like <see cref="EpisodeDataSuggestor"/> does; the files of a folder are
    /// then compared with each other, and what the user told about the folder structure is
    /// applied. <see cref="InputForAccuracy"/> must run before the suggestions are asked for;
    /// files it did not see are read on their own.
    /// </summary>
    public class MultiEpisodeDataSuggestor
    {
        private static readonly Regex NumberPattern = new Regex(@"\d+");

        private readonly EpisodeDataSuggestor singleSuggestor = new EpisodeDataSuggestor();
        private readonly Dictionary<string, int> seasons = new Dictionary<string, int>();
        private readonly Dictionary<string, int> episodes = new Dictionary<string, int>();

        /// <summary>
        /// What the user knows about how the episode files are laid out.
        /// </summary>
        public enum AdditionalParseInformation
        {
            /// <summary>Nothing beyond the file and folder names.</summary>
            None,
            /// <summary>Every folder holds the episodes of exactly one season.</summary>
            SeasonFolders,
            /// <summary>
            /// Every folder holds exactly one season, and its files sorted by name are in episode
            /// order.
            /// </summary>
            SeasonFoldersSortedEpisodes
        }

        /// <summary>
        /// Reads all items together; see <see cref="InputForAccuracy(IEnumerable{string}, AdditionalParseInformation)"/>.
        /// </summary>
        public void InputForAccuracy(IEnumerable<UpdateItem> items, AdditionalParseInformation information)
        {
            InputForAccuracy(items.Select(x => x.Data.File), information);
        }

        /// <summary>
        /// Works out season and episode for every file, using all files of a folder together:
        /// <list type="bullet">
        /// <item>A file whose name has no episode marker takes the first number in the part of its
        /// name that differs from the other names in the folder ("Show - 03 - Title.avi").</item>
        /// <item>Without structure information, a file with no season takes the season most files
        /// of its folder have.</item>
        /// <item>With season folders, every file of a folder takes the folder's season: the one most
        /// of its files name, else the one the folder name gives ("Season 2"), else the folder's
        /// place among the folders sorted by name.</item>
        /// <item>With sorted episodes, a file still without an episode number takes its place in
        /// the folder.</item>
        /// </list>
        /// </summary>
        /// <param name="files">Full paths of the episode files.</param>
        /// <param name="information">What the user told about the folder structure.</param>
        public void InputForAccuracy(IEnumerable<string> files, AdditionalParseInformation information)
        {
            seasons.Clear();
            episodes.Clear();

            int folderIndex = 0;
            foreach (IGrouping<string, string> folder in files.Distinct().GroupBy(Path.GetDirectoryName).OrderBy(x => NaturalKey(x.Key)))
            {
                folderIndex++;
                List<string> folderFiles = folder.OrderBy(x => NaturalKey(Path.GetFileName(x))).ToList();
                List<string> names = folderFiles.Select(Path.GetFileNameWithoutExtension).ToList();
                int prefix = CommonPrefixLength(names);
                int suffix = CommonPrefixLength(names.Select(Reverse).ToList());

                for (int i = 0; i < folderFiles.Count; i++)
                {
                    string file = folderFiles[i];
                    seasons[file] = singleSuggestor.SuggestSeason(file);
                    episodes[file] = singleSuggestor.SuggestEpisode(file);
                    if (episodes[file] < 1 && names.Count > 1)
                    {
                        string differing = names[i].Substring(prefix, Math.Max(0, names[i].Length - prefix - suffix));
                        Match number = NumberPattern.Match(differing);
                        if (number.Success && number.Length <= 3)
                        {
                            episodes[file] = int.Parse(number.Value);
                        }
                    }

                    if (information == AdditionalParseInformation.SeasonFoldersSortedEpisodes && episodes[file] < 1)
                    {
                        episodes[file] = i + 1;
                    }
                }

                int commonSeason = folderFiles.Select(x => seasons[x]).Where(x => x >= 0)
                    .GroupBy(x => x).OrderByDescending(x => x.Count()).Select(x => x.Key)
                    .DefaultIfEmpty(-1).First();
                if (information == AdditionalParseInformation.None)
                {
                    foreach (string file in folderFiles.Where(x => seasons[x] < 0))
                    {
                        seasons[file] = commonSeason;
                    }
                }
                else
                {
                    if (commonSeason < 0)
                    {
                        commonSeason = singleSuggestor.SeasonOfFolder(folder.Key);
                    }

                    foreach (string file in folderFiles)
                    {
                        seasons[file] = commonSeason >= 0 ? commonSeason : folderIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Suggests the season of an item, or -1.
        /// </summary>
        public int SuggestSeason(UpdateItem item)
        {
            return SuggestSeason(item.Data.File);
        }

        /// <summary>
        /// Suggests the episode number of an item, or -1.
        /// </summary>
        public int SuggestEpisode(UpdateItem item)
        {
            return SuggestEpisode(item.Data.File);
        }

        /// <summary>
        /// Suggests the season of a file, or -1.
        /// </summary>
        /// <param name="file">Full path of the episode file.</param>
        public int SuggestSeason(string file)
        {
            int season;
            return seasons.TryGetValue(file, out season) ? season : singleSuggestor.SuggestSeason(file);
        }

        /// <summary>
        /// Suggests the episode number of a file, or -1.
        /// </summary>
        /// <param name="file">Full path of the episode file.</param>
        public int SuggestEpisode(string file)
        {
            int episode;
            return episodes.TryGetValue(file, out episode) ? episode : singleSuggestor.SuggestEpisode(file);
        }

        /// <summary>
        /// The length of the start all names share, shortened so it does not end inside a number
        /// (names "Show 01" and "Show 02" share "Show ", not "Show 0").
        /// </summary>
        private static int CommonPrefixLength(List<string> names)
        {
            int length = names.Count == 0 ? 0 : names.Min(x => x.Length);
            for (int i = 0; i < length; i++)
            {
                if (names.Any(x => char.ToLowerInvariant(x[i]) != char.ToLowerInvariant(names[0][i])))
                {
                    length = i;
                    break;
                }
            }

            while (length > 0 && char.IsDigit(names[0][length - 1]))
            {
                length--;
            }

            return length;
        }

        private static string Reverse(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// Sort key that orders numbers by value, so "Episode 10" comes after "Episode 9".
        /// </summary>
        private static string NaturalKey(string name)
        {
            return NumberPattern.Replace(name ?? string.Empty, x => x.Value.PadLeft(10, '0')).ToLowerInvariant();
        }
    }
}
