using MovieMan.Model;

namespace MovieMan.ViewModel
{
   /// <summary>
   /// A media file as an entry of a list: the file's view model plus its selection state.
   /// </summary>
   public class MediaFileListViewModel : MediaFileViewModel
   {
      private bool isSelected;

      public MediaFileListViewModel(MediaFile source)
         : base(source)
      {
      }

      /// <summary>
      /// Gets or sets whether the entry is selected in its list; the list view keeps it in step.
      /// </summary>
      public bool IsSelected
      {
         get { return isSelected; }
         set
         {
            isSelected = value;
            OnPropertyChanged("IsSelected");
         }
      }

      /// <summary>
      /// Adds the wrapped file to the files the representation edits together.
      /// </summary>
      public void IntoRepresentation(MultiMediaFileRepresentationViewModel representation)
      {
         representation.AddRepresentedFile(Inner);
      }
   }
}
