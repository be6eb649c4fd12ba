/*
 * Lets wrapper collections show each MediaFile as a new MediaFileViewModel.
 */
namespace MovieMan.ViewModel.Factories
{
    using FenraNix.Collections;

    using MovieMan.Model;

    public class MediaFileViewModelFactory : IWrapperFactory<MediaFileViewModel, MediaFile>
    {
        public MediaFileViewModel WrapItem(MediaFile item)
        {
            return new MediaFileViewModel(item);
        }
    }
}
