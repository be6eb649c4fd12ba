/*
 * Checks MediaFileIndex persistence and import, and the message queue view model. Index tests load
 * from a fresh temporary XML path, which gives an empty index, then call ApplyHardcodedPlaylists
 * before adding anything. Persistence tests save, load again and compare files, series links and
 * playlists, while import tests pass files and a series list to ImportFiles. Queue tests add
 * messages and poll with short sleeps until timers have removed messages or raised notifications.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MovieMan.Model;
using MovieMan.Model.Playlists;
using MovieMan.Model.Playlists.SmartPlaylist;
using MovieMan.ViewModel;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J09/J10: the index saved and loaded with files, series and both kinds of playlist; J12: import from another index; J06: the message queue.</summary>
    [Collection("Index")]
    public class IndexTests
    {
        [Fact]
        public void IndexSurvivesSaveAndLoadWithFilesSeriesAndPlaylists()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var index = MediaFileIndex.Load(path);
            index.ApplyHardcodedPlaylists();
            // SeriesId is the string "7" while Series.Id is the int 7; after loading, the file
            // finds its Series through that id, as asserted below.
            var pilot = new MediaFile("/tv/show/s01e01.mkv") { Type = MovieType.Series, SeriesId = "7", Duration = TimeSpan.FromMinutes(42), FilmName = "Pilot" };
            var movie = new MediaFile("/m/heat.mkv") { Type = MovieType.Cinema, FilmName = "Heat", Genres = new[] { "Crime" } };
            movie.Cast.Actors.Add("Al Pacino");
            index.AllFiles.Add(pilot);
            index.AllFiles.Add(movie);
            index.Series.Add(new Series { Id = 7, Name = "Show" });
            var favourites = new FixedElementsPlaylist { Name = "Favourites" };
            favourites.Files.Add(movie);
            index.FixedPlaylists.Add(favourites);
            var longOnes = new AutoElementsPlaylist { Name = "Long" };
            longOnes.Filter.Criteria.Add(new SingleCriterionFilter("Duration", ComparsionMethod.LongerThan, TimeSpan.FromMinutes(30)));
            index.DynamicPlaylists.Add(longOnes);

            // The temporary file is deleted right after loading, so all assertions use the loaded
            // copy only.
            index.Save(path);
            var loaded = MediaFileIndex.Load(path);
            File.Delete(path);

            Assert.Equal(new[] { "Pilot", "Heat" }, loaded.AllFiles.Select(x => x.FilmName));
            var loadedPilot = loaded.AllFiles[0];
            Assert.Equal(TimeSpan.FromMinutes(42), loadedPilot.Duration);
            Assert.Equal("Show", loadedPilot.Series.Name);
            Assert.Equal(new[] { "Al Pacino" }, loaded.AllFiles[1].Cast.Actors);
            // Same instance: the fixed playlist refers to the file held in AllFiles, not to a
            // separate copy.
            Assert.Same(loaded.AllFiles[1], loaded.FixedPlaylists.Single().Files.Single());
            // The dynamic playlist's files come from its filter. Only the 42-minute pilot is
            // longer than 30 minutes, and Heat has no duration set.
            Assert.Equal(new[] { loadedPilot }, loaded.DynamicPlaylists.Single().Files);
        }

        [Fact]
        public void AFailedLoadOrSaveKeepsTheLibrary()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Truncated XML: Load still returns an index, and saving it moves the broken original
            // to path + ".bak".
            File.WriteAllText(path, "<MediaFileIndex><AllFiles>");
            var index = MediaFileIndex.Load(path);
            index.ApplyHardcodedPlaylists();
            index.Save(path);
            Assert.Equal("<MediaFileIndex><AllFiles>", File.ReadAllText(path + ".bak"));

            index.AllFiles.Add(new MediaFile("/m/heat.mkv") { FilmName = "Heat" });
            index.Save(path);
            index.AllFiles.Add(new MediaFile("/m/bad.mkv") { FilmName = "Bad\ud800" });
            Assert.False(index.Save(path));
            Assert.Equal(new[] { "Heat" }, MediaFileIndex.Load(path).AllFiles.Select(x => x.FilmName));
        }

        [Fact]
        public void ImportedEpisodeBringsItsSeries()
        {
            var index = MediaFileIndex.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            index.ApplyHardcodedPlaylists();
            var pilot = new MediaFile("/tv/show/s01e01.mkv") { Type = MovieType.Series, SeriesId = "7" };

            // Only series 7 is referred to by the imported episode, so only it joins the index;
            // series 8 is left out.
            index.ImportFiles(new[] { pilot }, new[] { new Series { Id = 7, Name = "Show" }, new Series { Id = 8, Name = "Other" } });

            Assert.Equal("Show", pilot.Series.Name);
            Assert.Equal(new[] { 7 }, index.Series.Select(x => x.Id));
        }

        [Fact]
        public void EachIndexImportsIntoItsOwnImportedPlaylist()
        {
            var first = MediaFileIndex.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            first.ApplyHardcodedPlaylists();
            // The first index fills its own Imported playlist. The second index's Imported
            // playlist then holds alien alone, so the two indexes share no playlist.
            first.ImportFiles(new[] { new MediaFile("/m/heat.mkv") }, new Series[0]);
            var second = MediaFileIndex.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            second.ApplyHardcodedPlaylists();
            var alien = new MediaFile("/m/alien.mkv");

            second.ImportFiles(new[] { alien }, new Series[0]);

            Assert.Equal(new[] { alien }, second.FixedPlaylists.Single(x => x.Name == "Imported").Files);
        }

        [Fact]
        public void MessageQueueDeletesTimedMessagesAndFollowsActions()
        {
            var queue = new MessageQueueViewModel();
            queue.InitShell();
            var followed = false;
            var timed = new Message("saved") { AutoDeleteTime = TimeSpan.FromMilliseconds(50) };
            var lasting = new Message("update available", () => followed = true);

            // The lasting message has an action and no timer. The timed one, added last, becomes
            // CurrentMessage.
            queue.AddMessage(lasting, true);
            queue.AddMessage(timed, true);
            Assert.Same(timed, queue.CurrentMessage);
            // Polls up to 100 times at 20 ms, about two seconds, until the 50 ms message has
            // deleted itself.
            for (var i = 0; i < 100 && queue.Messages.Count > 1; i++)
            {
                Thread.Sleep(20);
            }

            Assert.Equal(new[] { lasting }, queue.Messages);
            // Following the current message runs its action and removes it, which empties the
            // queue.
            queue.FollowMessageCommand.Execute(null);
            Assert.True(followed);
            Assert.Empty(queue.Messages);
        }

        [Fact]
        public void MessageQueueKeepsTheCurrentNoticeWhenOthersAreRemoved()
        {
            var queue = new MessageQueueViewModel();
            queue.InitShell();
            var id = Guid.NewGuid();
            var first = new Message("first") { Id = id };
            var timed = new Message("saved") { AutoDeleteTime = TimeSpan.FromMilliseconds(300) };
            var second = new Message("second");
            var third = new Message("third");
            foreach (var message in new[] { first, timed, second, third })
            {
                queue.AddMessage(message, true);
            }

            // Three Next steps move away from the newest message. The wait below polls up to 250 ×
            // 20 ms for HasMessages, raised once the 300 ms message expires.
            queue.NextMessageCommand.Execute(null);
            queue.NextMessageCommand.Execute(null);
            queue.NextMessageCommand.Execute(null);
            var raised = new System.Collections.Concurrent.ConcurrentQueue<string>();
            queue.PropertyChanged += (s, a) => raised.Enqueue(a.PropertyName);
            for (var i = 0; i < 250 && !raised.Contains("HasMessages"); i++)
            {
                Thread.Sleep(20);
            }

            Assert.Same(second, queue.CurrentMessage);
            // Removing the first message by its Guid, while it is not current, leaves second as
            // the current message.
            queue.RemoveByGuid(id);
            Assert.Same(second, queue.CurrentMessage);
            var before = raised.Count;
            // Removing the current message moves on to third and raises CurrentMessage.
            queue.RemoveMessageCommand.Execute(null);
            Assert.Same(third, queue.CurrentMessage);
            Assert.Contains("CurrentMessage", raised.Skip(before));
        }
    }
}
