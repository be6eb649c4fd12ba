/*
 * Lets wrapper collections turn each FilterContainer model into a new FilterContainerViewModel,
 * one per call.
 */
namespace MovieMan.ViewModel.Factories
{
    using FenraNix.Collections;

    using MovieMan.Model.Playlists.SmartPlaylist;

    public class FilterContainerViewModelFactory : IWrapperFactory<FilterContainerViewModel, FilterContainer>
    {
        public FilterContainerViewModel WrapItem(FilterContainer item)
        {
            return new FilterContainerViewModel(item);
        }
    }
}
