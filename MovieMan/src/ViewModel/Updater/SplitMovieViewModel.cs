using FenraNix.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MovieMan.Model;
using MovieMan.View;

namespace MovieMan.ViewModel.Updater
{
   /// <summary>
   /// Lets the user split or join the files of multi-part movie candidates: the files that share a
   /// group become one media item.
   /// </summary>
   public class SplitMovieViewModel : ViewModelBase
   {
      private ObservableCollection<GroupedString> files;

      public SplitMovieViewModel()
      {
         Files = new ObservableCollection<GroupedString>();
      }

      /// <summary>
      /// The candidate files, each with the group the user puts it in.
      /// </summary>
      public ObservableCollection<GroupedString> Files
      {
         get { return files; }
         set
         {
            files = value;
            OnPropertyChanged("Files");
         }
      }

      /// <summary>
      /// One structure per group, in the order the groups first appear: the group's first file is
      /// the main file, the others are its additional files.
      /// </summary>
      public List<MediaFileStructure> FinalizedValues
      {
         get
         {
            return Files.GroupBy(x => x.Group)
               .Select(x => new MediaFileStructure(x.First().Value) { AdditionalFiles = x.Skip(1).Select(y => y.Value).ToList() })
               .ToList();
         }
      }

      /// <summary>
      /// Puts the given file (a GroupedString) into a group of its own, so it becomes a media item
      /// by itself.
      /// </summary>
      public InjectionCommand SeparateCommand { get; private set; }

      public override void InitShell()
      {
         SeparateCommand = new InjectionCommand(param =>
         {
            var file = (GroupedString)param;
            file.Group = file.Value;
            // GroupedString raises no change notification, so the list is replaced to show the
            // new group.
            Files = new ObservableCollection<GroupedString>(Files);
         }, param => param is GroupedString);
      }
   }
}
