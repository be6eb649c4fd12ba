using MovieMan.ViewModel;

namespace MovieMan.View
{
   /// <summary>
   /// A view that shows the current playlist's items and can scroll to and select them.
   /// </summary>
   public interface IItemNavigator
   {
      void NavigateToItem(MediaFileListViewModel item);

      void SelectAll();

      void DeselectAll();
   }
}
