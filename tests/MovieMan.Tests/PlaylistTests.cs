/*
 * Tests that playlists attached to a MediaFileIndex stay in step with its AllFiles collection. A
 * smart playlist keeps the files matching its filter, and the static hardcoded playlists sort
 * files by type. Membership follows property changes and removals. Because HardcodedPlaylists and
 * AutoElementsPlaylist.SuppressRefresh are static and shared, the class sits in the "Index"
 * collection so xUnit runs it serially with other tests in that collection. The last test edits a
 * criterion cloned from a hardcoded playlist through its view model.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MovieMan.Model;
using MovieMan.Model.Playlists;
using MovieMan.Model.Playlists.SmartPlaylist;
using MovieMan.ViewModel;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J18/J20: smart and hard-coded playlists kept current by MediaFileIndex.</summary>
    [Collection("Index")]
    public class PlaylistTests
    {
        [Fact]
        public void SmartPlaylistPicksMatchingFilesAndFollowsTheirChanges()
        {
            // A new GUID file name per test keeps index files from different tests apart.
            var index = MediaFileIndex.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            // The static hardcoded playlists are bound to this index before any file is added, so
            // their Files reflect this index.
            index.ApplyHardcodedPlaylists();
            var playlist = new AutoElementsPlaylist { Name = "Aliens" };
            // "alien" matches the name "Alien" in the assertions below, so this comparison ignores
            // case.
            playlist.Filter.Criteria.Add(new SingleCriterionFilter("FilmName", ComparsionMethod.Contains, "alien"));
            index.DynamicPlaylists.Add(playlist);
            var alien = new MediaFile("/m/alien.mkv") { Type = MovieType.Cinema, FilmName = "Alien" };
            var heat = new MediaFile("/m/heat.mkv") { Type = MovieType.Cinema, FilmName = "Heat" };

            index.AllFiles.Add(alien);
            index.AllFiles.Add(heat);
            Assert.Equal(new[] { alien }, playlist.Files);
            // Both files are Cinema, so both land in Movies, in the order they were added.
            Assert.Equal(new[] { alien, heat }, HardcodedPlaylists.Movies.Files);

            // The new name contains "Aliens", so heat joins the smart playlist without being
            // re-added.
            heat.FilmName = "Aliens vs. Heat";
            // The name is unchanged, so alien stays in the smart playlist but moves from Movies to
            // Clips.
            alien.Type = MovieType.Clip;
            Assert.Equal(new[] { alien, heat }, playlist.Files);
            Assert.Equal(new[] { heat }, HardcodedPlaylists.Movies.Files);
            Assert.Equal(new[] { alien }, HardcodedPlaylists.Clips.Files);

            // Removing from AllFiles is enough to drop the file from every playlist bound to the
            // index.
            index.AllFiles.Remove(alien);
            Assert.Equal(new[] { heat }, playlist.Files);
        }

        [Fact]
        public void SuppressedPlaylistsCatchUpOnRefreshPlaylists()
        {
            var index = MediaFileIndex.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            index.ApplyHardcodedPlaylists();
            // While refresh is suppressed, adding a Series file leaves the Series playlist empty.
            AutoElementsPlaylist.SuppressRefresh = true;
            index.AllFiles.Add(new MediaFile("/m/pilot.mkv") { Type = MovieType.Series });
            Assert.Empty(HardcodedPlaylists.Series.Files);

            AutoElementsPlaylist.SuppressRefresh = false;
            // One RefreshPlaylists call after lifting the flag brings both Series and Everything
            // up to date.
            AutoElementsPlaylist.RefreshPlaylists();
            Assert.Single(HardcodedPlaylists.Series.Files);
            Assert.Single(HardcodedPlaylists.Everything.Files);
        }

        [Fact]
        public void DuplicatedHardcodedPlaylistKeepsItsComparisonsAndTakesAnotherProperty()
        {
            // The criterion comes from a deep clone, so editing it leaves the static Movies
            // playlist alone.
            var criterion = HardcodedPlaylists.Movies.DeepClone().Filter.Criteria[0];
            var editor = new SingleCriterionFilterViewModel(criterion);
            Assert.Contains(ComparsionMethod.Equals, editor.PossibleComparsions);

            editor.PropertyList = new ObservableCollection<string> { "Genres" };
            // Switching the property to Genres rebuilds the list to Any followed by the first
            // comparison the editor now offers.
            Assert.Equal(new[] { ComparsionMethod.Any, editor.PossibleComparsions[0] }, criterion.ComparsionList.ToArray());
            Assert.True(criterion.IsValid);
            criterion.ComparsionList.RemoveAt(0);
            // With the first entry removed, the criterion no longer counts as valid.
            Assert.False(criterion.IsValid);
        }
    }
}
