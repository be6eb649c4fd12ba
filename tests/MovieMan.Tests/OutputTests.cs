/*
 * Tests output scripts end to end on real files. Each test instance creates a fresh temporary
 * folder and points the static OutputActionBase.OutputDirectory at an "out" subfolder inside it.
 * Media writes each file with its film name as content, so moved or renamed files can be
 * recognised. Run starts the script and waits for it, after which assertions check the files on
 * disk and each MediaFile.File path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using MovieMan.Model;
using MovieMan.Model.Output;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>
    /// J40/J43-J46: output scripts run through OutputScript.BeginExecute on files in a temporary
    /// folder. No test reaches a prompt (targets are new, or OverwriteWithoutPrompt / Policy
    /// answers), nor an adjustment of the library (made on the UI thread through the Controller,
    /// which cannot load under Mono). In the index collection, as an index answering
    /// SeriesRequested would hide the test's series.
    /// </summary>
    [Collection("Index")]
    public class OutputTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mm-output-" + Guid.NewGuid().ToString("N"));

        public OutputTests()
        {
            Directory.CreateDirectory(dir);
            // The directory is static, so each test instance sets it again for its own folder.
            OutputActionBase.OutputDirectory = Path.Combine(dir, "out");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ExportToDirectoryCopiesIntoTheRootDirectoryAndKeepsTheIndexPath()
        {
            var alien = Media("Alien.mkv", "Alien");
            Run(OutputScripts.ExportIntoRootDirectory, alien);
            // The default template joins with '\', a folder separator on Windows only.
            Assert.Equal("Alien", File.ReadAllText(OutputActionBase.OutputDirectory + "\\Alien.mkv"));
            // The export copies, so the index path still points at the source file.
            Assert.Equal(Path.Combine(dir, "Alien.mkv"), alien.File);
        }

        [Fact]
        public void RenameMoviesRenamesInPlaceAndAdjustsTheIndexPath()
        {
            var file = Media("a1.mkv", "Alien");
            Run(OutputScripts.RenameMovies, file);
            // The file is renamed to its film name with the original extension, and File follows
            // the new path.
            Assert.Equal(Path.Combine(dir, "Alien.mkv"), file.File);
            Assert.Equal("Alien", File.ReadAllText(file.File));
            Assert.False(File.Exists(Path.Combine(dir, "a1.mkv")));
        }

        [Fact]
        public void RenameOverwritesAnExistingTargetWithoutPrompt()
        {
            var script = new OutputScript();
            // With season 1 and episode 5 the template gives "Pilot S1E05", as the target shows.
            // OverwriteWithoutPrompt replaces the existing "old" file.
            script.MediaFileContainer.SingleOutputs.Add(new FileTransferAction { Mode = FileTransferManner.Rename, AdjustMediaFilePathAfterExecution = true, OverwriteWithoutPrompt = true, NewFileName = "$filmName S$seasonE$episode" });
            var file = Media("x.mkv", "Pilot");
            file.Season = 1;
            file.Episode = 5;
            var target = Path.Combine(dir, "Pilot S1E05.mkv");
            File.WriteAllText(target, "old");
            Run(script, file);
            Assert.Equal("Pilot", File.ReadAllText(target));
            Assert.Equal(target, file.File);
        }

        [Fact]
        public void WriteToTextFileWritesOneEntryPerFileOverAnOlderFile()
        {
            var script = new OutputScript();
            // $rootdir resolves to OutputDirectory. With First, $cover is the first cover or empty
            // when there is none, and $count is the number of files run, here 2. Overwrite
            // replaces "old".
            script.WriteTextFileContainer.SingleOutputs.Add(new WriteToTextFileAction { FileName = Path.Combine("$rootdir", "list.txt"), Content = "$fileName|$file|$cover|$count", CoverSelection = ArtworkSelectionOptions.First, Policy = FileWriteManner.Overwrite });
            var alien = Media("Alien.mkv", "Alien");
            alien.CoverPaths.Add("c.jpg");
            var brazil = Media("Brazil.mkv", "Brazil");
            var list = Path.Combine(OutputActionBase.OutputDirectory, "list.txt");
            Directory.CreateDirectory(OutputActionBase.OutputDirectory);
            File.WriteAllText(list, "old");
            Run(script, alien, brazil);
            Assert.Equal(new[] { "Alien|" + alien.File + "|c.jpg|2", "Brazil|" + brazil.File + "||2" }, File.ReadAllLines(list));
        }

        [Fact]
        public void WriteToTextFileSkipsAnExistingFileWhenPolicyIsSkip()
        {
            var script = new OutputScript();
            // With Skip the existing Alien.nfo keeps "kept", and the new Brazil.nfo is written.
            script.WriteTextFileContainer.SingleOutputs.Add(new WriteToTextFileAction { FileName = Path.Combine("$rootdir", "$filmName.nfo"), Content = "$filmName", Policy = FileWriteManner.Skip });
            Directory.CreateDirectory(OutputActionBase.OutputDirectory);
            File.WriteAllText(Path.Combine(OutputActionBase.OutputDirectory, "Alien.nfo"), "kept");
            Run(script, Media("Alien.mkv", "Alien"), Media("Brazil.mkv", "Brazil"));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(OutputActionBase.OutputDirectory, "Alien.nfo")));
            Assert.Equal("Brazil", File.ReadAllText(Path.Combine(OutputActionBase.OutputDirectory, "Brazil.nfo")).Trim());
        }

        [Fact]
        public void ArtworkMoveMovesTheSelectedCoverIntoTheRootDirectory()
        {
            var script = new OutputScript { CoverSelection = ArtworkSelectionOptions.All };
            // With $rootdir as the name, the cover moves into OutputDirectory under its own file
            // name.
            script.CoverContainer.SingleOutputs.Add(new ArtworkTransferAction { Mode = FileTransferManner.Move, NewFileName = "$rootdir" });
            var cover = Path.Combine(dir, "c.jpg");
            File.WriteAllText(cover, "c");
            var file = Media("a.mkv", "A");
            file.CoverPaths.Add(cover);
            Run(script, file);
            Assert.True(File.Exists(Path.Combine(OutputActionBase.OutputDirectory, "c.jpg")));
            Assert.False(File.Exists(cover));
        }

        [Fact]
        public void WriteToTextFileWritesDurationAndDurationMinutes()
        {
            var script = new OutputScript();
            script.WriteTextFileContainer.SingleOutputs.Add(new WriteToTextFileAction { FileName = Path.Combine("$rootdir", "d.txt"), Content = "$duration|$durationMinutes" });
            var alien = Media("Alien.mkv", "Alien");
            // 1:57:05 gives "1:57:05" and 60 + 57 = 117 whole minutes, with the seconds dropped.
            alien.Duration = new TimeSpan(1, 57, 5);
            Run(script, alien);
            Assert.Equal("1:57:05|117", File.ReadAllText(Path.Combine(OutputActionBase.OutputDirectory, "d.txt")).Trim());
        }

        [Fact]
        public void DeleteWithoutANameDeletesTheFile()
        {
            var script = new OutputScript();
            script.MediaFileContainer.SingleOutputs.Add(new FileTransferAction { Mode = FileTransferManner.Delete });
            var file = Media("a.mkv", "A");
            Run(script, file);
            Assert.False(File.Exists(file.File));
        }

        [Fact]
        public void RenameSeriesRenamesAnEpisodeToTheTemplatePath()
        {
            var show = new Series { Id = 4711, Name = "Show" };
            // Answers SeriesRequested for id 4711 so the template can use the series name. It is
            // removed in finally because SeriesHelper.Instance is shared.
            EventHandler<SeriesRequestedEventArgs> handler = (s, a) => { if (a.Id == show.Id) a.Result = show; };
            SeriesHelper.Instance.SeriesRequested += handler;
            try
            {
                var file = Media("ep.mkv", "Pilot");
                file.Type = MovieType.Series;
                file.SeriesId = "4711";
                file.Season = 1;
                file.Episode = 5;
                Run(OutputScripts.RenameSeries, file);
                // The default template joins with '\', a folder separator on Windows only.
                var target = OutputActionBase.OutputDirectory + "\\Series\\Show\\Season 1\\Show S1E05 - Pilot.mkv";
                Assert.Equal(target, file.File);
                Assert.Equal("Pilot", File.ReadAllText(target));
            }
            finally
            {
                SeriesHelper.Instance.SeriesRequested -= handler;
            }
        }

        [Fact]
        public void ASecondRunListsItsErrorsOnce()
        {
            var script = new OutputScript();
            script.MediaFileContainer.SingleOutputs.Add(new FileTransferAction { Mode = FileTransferManner.Copy, NewFileName = "$rootdir" });
            // No file exists at this path, so the copy fails on each run.
            var missing = new MediaFile(Path.Combine(dir, "gone.mkv"));
            Run(script, missing);
            Run(script, missing);
            // The container's list is what the script adds to the errors it shows.
            Assert.Single(script.MediaFileContainer.Errors);
        }

        private MediaFile Media(string name, string filmName)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, filmName);
            return new MediaFile(path) { FilmName = filmName };
        }

        /// <summary>
        /// Runs the script as the program does and waits for its last step (progress 100).
        /// </summary>
        private static void Run(OutputScript script, params MediaFile[] files)
        {
            // Waits at most 20 seconds. The handler is detached afterwards, so a later run of the
            // same script does not reach this spent event.
            var done = new ManualResetEventSlim();
            PropertyChangedEventHandler handler = (s, a) =>
            {
                if (a.PropertyName == "ExecutionProgress" && script.ExecutionProgress == 100)
                    done.Set();
            };
            script.PropertyChanged += handler;
            script.BeginExecute(files);
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            script.PropertyChanged -= handler;
        }
    }
}
