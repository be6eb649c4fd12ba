/*
 * Lets wrapper collections turn each FixedElementsPlaylist model into a new
 * FixedElementsPlaylistViewModel, one per call.
 */
namespace MovieMan.ViewModel.Factories
{
    using FenraNix.Collections;

    using MovieMan.Model.Playlists;

    public class FixedElementsPlaylistViewModelFactory : IWrapperFactory<FixedElementsPlaylistViewModel, FixedElementsPlaylist>
    {
        public FixedElementsPlaylistViewModel WrapItem(FixedElementsPlaylist item)
        {
            return new FixedElementsPlaylistViewModel(item);
        }
    }
}
