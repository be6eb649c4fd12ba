/*
 * Lets wrapper collections turn each SingleCriterionFilter model into a new
 * SingleCriterionFilterViewModel, one per call.
 */
namespace MovieMan.ViewModel.Factories
{
    using FenraNix.Collections;

    using MovieMan.Model.Playlists.SmartPlaylist;

    public class SingleCriterionFilterViewModelFactory : IWrapperFactory<SingleCriterionFilterViewModel, SingleCriterionFilter>
    {
        public SingleCriterionFilterViewModel WrapItem(SingleCriterionFilter item)
        {
            return new SingleCriterionFilterViewModel(item);
        }
    }
}
