/*
 * Lets wrapper collections show each MediaFile as a new MediaFileListViewModel.
 */
namespace MovieMan.ViewModel.Factories
{
    using FenraNix.Collections;

    using MovieMan.Model;

    public class MediaFileListViewModelFactory : IWrapperFactory<MediaFileListViewModel, MediaFile>
    {
        public MediaFileListViewModel WrapItem(MediaFile item)
        {
            return new MediaFileListViewModel(item);
        }
    }
}
