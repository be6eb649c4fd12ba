/*
 * Lets wrapper collections turn each AutoElementsPlaylist model into a new
 * AutoElementsPlaylistViewModel, one per call.
 */
namespace MovieMan.ViewModel.Factories
{
    using FenraNix.Collections;

    using MovieMan.Model.Playlists;

    public class AutoElementsPlaylistViewModelFactory : IWrapperFactory<AutoElementsPlaylistViewModel, AutoElementsPlaylist>
    {
        public AutoElementsPlaylistViewModel WrapItem(AutoElementsPlaylist item)
        {
            return new AutoElementsPlaylistViewModel(item);
        }
    }
}
