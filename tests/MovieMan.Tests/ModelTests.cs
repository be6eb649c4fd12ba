/*
 * Covers model classes: MultiMediaFileRepresentation's common values, change flags and Apply;
 * ComparsionHelper on property paths; FileSystemHelper's folder scan and name checks; equality of
 * MediaFileStructure and AudioStream; and clearing the log file. Scan and file tests work in
 * unique temporary folders removed in finally blocks. The scan test uses an index to supply a
 * known multi-part movie.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MovieMan.Extensions;
using MovieMan.Model;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>Model core: several files edited at once (J25), the comparison engine on MediaFile data (J21), the folder scan (J41) and structure equality.</summary>
    [Collection("Index")]
    public class ModelTests
    {
        /// <summary>
        /// This helper hides System.IO.File inside the class, which is why file writes below spell
        /// out System.IO.File.
        /// </summary>
        private static MediaFile File(string path, string plot, string name)
        {
            return new MediaFile(path) { Plot = plot, FilmName = name, Type = MovieType.Cinema };
        }

        [Fact]
        public void MultiEditShowsCommonValuesAndAppliesOnlyTickedProperties()
        {
            var media = Path.Combine(Path.GetTempPath(), "media");
            var a = File(Path.Combine(media, "x", "a.mkv"), "same", "A");
            var b = File(Path.Combine(media, "y", "b.mkv"), "same", "B");
            var rep = new MultiMediaFileRepresentation(new[] { a, b });

            // A value shows only where all files agree: Plot is the same, so it appears, while
            // FilmName differs and gives null. CommonFile is the nearest folder both paths share.
            Assert.Equal("same", rep.Plot);
            Assert.Null(rep.FilmName);
            Assert.Equal(media, rep.CommonFile);
            // "x" and "xy" share a text prefix but not a folder, so CommonFile stays the media
            // folder.
            Assert.Equal(media, new MultiMediaFileRepresentation(new[] { File(Path.Combine(media, "x", "c.mkv"), null, "C"), File(Path.Combine(media, "xy", "d.mkv"), null, "D") }).CommonFile);

            // Setting a property ticks its Change flag. FilmName is never set, so Apply leaves
            // each file's own name.
            rep.Plot = "new plot";
            rep.CastActors = new List<string> { "Someone" };
            Assert.True(rep.ChangePlot);
            Assert.True(rep.ChangeCastActors);
            Assert.False(rep.ChangeFilmName);

            rep.Apply();
            Assert.All(new[] { a, b }, f => Assert.Equal("new plot", f.Plot));
            Assert.All(new[] { a, b }, f => Assert.Equal(new[] { "Someone" }, f.Cast.Actors));
            Assert.Equal("A", a.FilmName);
            Assert.Equal("B", b.FilmName);
        }

        [Fact]
        public void MultiEditGivesEachFileItsOwnLists()
        {
            var a = File("/m/a.mkv", null, "A");
            var b = File("/m/b.mkv", null, "B");
            var rep = new MultiMediaFileRepresentation(new[] { a, b });
            rep.CoverPaths = new ObservableCollection<string> { "c0", "c1" };
            rep.Genres = new[] { "Drama" };
            rep.Apply();

            // After Apply, edits to a's lists leave b unchanged, so each file got its own list
            // instances.
            a.CoverPaths.Remove("c0");
            a.Genres[0] = "Crime";
            Assert.Equal(new[] { "c0", "c1" }, b.CoverPaths);
            Assert.Equal(new[] { "Drama" }, b.Genres);
        }

        [Fact]
        public void ComparsionHelperWalksMediaFilePropertyPaths()
        {
            var file = new MediaFile("movie.mkv") { Width = 1920 };
            file.Cast.Actors.Add("Jane Doe");
            // Splits the arrays so the first method and path part go in alone and the rest as
            // sequences.
            Func<ComparsionMethod[], string[], object, bool> compare = (c, p, v) =>
                ComparsionHelper.CompareInformation(file, c[0], p[0], c.Skip(1), p.Skip(1), v);

            Assert.True(compare(new[] { ComparsionMethod.BiggerThan }, new[] { "Width" }, 1280));
            // Three methods for two path parts: the Any steps walk into the collection, and
            // Contains finds "jane" in a capitalised actor name.
            Assert.True(compare(new[] { ComparsionMethod.Any, ComparsionMethod.Any, ComparsionMethod.Contains }, new[] { "Cast", "Actors" }, "jane"));
            Assert.Contains("Cast.Actors", MediaDataProvider.GetPropertyTargets());
        }

        [Fact]
        public void FolderScanFindsMediaFilesDvdFoldersAndKnownMultiPartMovies()
        {
            var root = Path.Combine(Path.GetTempPath(), "mm-scan-" + Guid.NewGuid());
            var dvd = Path.Combine(root, "Dvd", "VIDEO_TS");
            Directory.CreateDirectory(dvd);
            Directory.CreateDirectory(Path.Combine(root, "Sub"));
            // New multi-part movies are handed to the user in a window, which cannot run here; the
            // parts of one the index holds come back as the index holds them, without asking.
            var film = new MediaFile(Path.Combine(root, "Sub", "Film CD1.avi")) { AdditionalFiles = new List<string> { Path.Combine(root, "Sub", "Film CD2.avi") } };
            // The index path does not exist, so the index starts empty. Adding the film with its
            // CD2 part makes that pair known, so the scan returns it as held.
            var index = MediaFileIndex.Load(Path.Combine(root, "none.xml"));
            index.ApplyHardcodedPlaylists();
            index.AllFiles.Add(film);
            foreach (var f in new[] { "a.mkv", "notes.txt", Path.Combine("Sub", "b.AVI"), Path.Combine("Sub", "Film CD1.avi"), Path.Combine("Sub", "Film CD2.avi"),
                                      Path.Combine("Dvd", "VIDEO_TS", "VIDEO_TS.IFO"), Path.Combine("Dvd", "VIDEO_TS", "VTS_01_1.VOB") })
            {
                System.IO.File.WriteAllText(Path.Combine(root, f), "x");
            }

            try
            {
                // With both flags true the scan finds four entries. They are a.mkv, b.AVI with its
                // upper-case extension, the known film as one structure, and the DVD folder with
                // its VOB as one additional file. notes.txt is ignored.
                var found = FileSystemHelper.Helper.SearchMediaFilesRecursive(root, new List<string> { ".mkv", ".avi" }, true, true).ToList();

                Assert.Equal(4, found.Count);
                Assert.Contains(MediaFileStructure.FromMediaFile(film), found);
                Assert.Contains(new MediaFileStructure(Path.Combine(root, "a.mkv")), found);
                Assert.Contains(new MediaFileStructure(Path.Combine(root, "Sub", "b.AVI")), found);
                var disc = found.Single(x => x.MainFile.EndsWith("VIDEO_TS.IFO"));
                Assert.Single(disc.AdditionalFiles);

                // With both flags false and only .avi, the result is b.AVI, Film CD1 and Film CD2
                // as three plain files.
                var plain = FileSystemHelper.Helper.SearchMediaFilesRecursive(root, new List<string> { ".avi" }, false, false).ToList();
                Assert.Equal(3, plain.Count);
                Assert.All(plain, x => Assert.Empty(x.AdditionalFiles));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void StructuresWithTheSameFilesAreEqual()
        {
            var a = new MediaFileStructure("m.avi") { AdditionalFiles = new List<string> { "m2.avi" } };
            var b = new MediaFileStructure("m.avi") { AdditionalFiles = new List<string> { "m2.avi" } };
            var c = new MediaFileStructure("m.avi");

            Assert.True(a == b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a == c);
            // Except removes a because b equals it, and c is then the one element left.
            Assert.Single(new[] { a }.Except(new[] { b }).Concat(new[] { c }));
        }

        [Fact]
        public void AudioStreamsCompareAndCloneByValue()
        {
            var a = new AudioStream { Codec = "AC-3", Quality = AudioQuality.FiveDotOne };
            var b = new AudioStream { Codec = "AC-3", Quality = AudioQuality.FiveDotOne };
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.True(a == b);

            // The clone's Quality is separate, so setting its side speakers to 0 leaves a's 2 as
            // it was.
            var clone = a.DeepClone();
            clone.Quality.SideSpeakers = 0;
            Assert.Equal(2, a.Quality.SideSpeakers);
        }

        [Fact]
        public void FileNamesAreMendedAndChecked()
        {
            // ':' and '?' each become '_'.
            Assert.Equal("Who_ Me_", FileSystemHelper.Helper.ValidatePath("Who: Me?"));
            Assert.True(FileSystemHelper.Helper.IsValidFileNameOrPath(Path.Combine("a", "b.txt")));
            Assert.False(FileSystemHelper.Helper.IsValidFileNameOrPath("a|b"));
            Assert.False(FileSystemHelper.Helper.IsValidFileNameOrPath(" "));
        }

        [Fact]
        public void ClearLogEmptiesTheFileTheLogMenuOpens()
        {
            // Builds the log path from the same settings the log menu uses, then creates the file
            // so there is content to clear.
            var log = Path.Combine(Settings.ReadonlyData.Data.AppDataDirectory, Settings.ReadonlyData.Data.LogFileLocation);
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            System.IO.File.WriteAllText(log, "old entries");

            new ShellHelper().ClearLogfile();

            Assert.Equal(0, new FileInfo(log).Length);
        }
    }
}
