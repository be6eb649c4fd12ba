using FenraNix.Mvvm;
using FenraNix.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using MovieMan.Model;
using MovieMan.Model.Updater;
using MovieMan.View;

namespace MovieMan.ViewModel.Updater
{
   /// <summary>
   /// View model of the older UpdateManager: its items as UpdateItemViewModels, the settings for
   /// new items and the manager's actions. The finished items go to the index.
   /// </summary>
   public class UpdateManagerViewModel : ViewModelBase
   {
      private MovieType newItemsType;

      /// <summary>
      /// Follows the manager's ToggleWork, which the manager does not expose.
      /// </summary>
      private bool paused;

      public UpdateManagerViewModel()
      {
         Manager = new UpdateManager();
         AllItems = new WrapperObservableCollection<UpdateItemViewModel, UpdateItem>(Manager.AllItems, new UpdateItemViewModelFactory());
         FinishedItems = new WrapperObservableCollection<UpdateItemViewModel, UpdateItem>(Manager.FinishedItems, new UpdateItemViewModelFactory());
         NewItemsType = MovieType.Cinema;
         Manager.UpdateItems += (sender, args) => Controller.Current.IndexViewModel.ApplyUpdaterCommand.Execute(args);
      }

      #region Properties

      public UpdateManager Manager { get; private set; }

      /// <summary>
      /// The items still being worked on.
      /// </summary>
      public WrapperObservableCollection<UpdateItemViewModel, UpdateItem> AllItems { get; private set; }

      public WrapperObservableCollection<UpdateItemViewModel, UpdateItem> FinishedItems { get; private set; }

      public bool DoAnalyzeOnNewItems
      {
         get { return Manager.DoAnalyzeOnNewItems; }
         set
         {
            Manager.DoAnalyzeOnNewItems = value;
            OnPropertyChanged("DoAnalyzeOnNewItems");
         }
      }

      public bool DoWebsearchOnNewItems
      {
         get { return Manager.DoWebsearchOnNewItems; }
         set
         {
            Manager.DoWebsearchOnNewItems = value;
            OnPropertyChanged("DoWebsearchOnNewItems");
         }
      }

      public bool DoImagesearchOnNewItems
      {
         get { return Manager.DoImagesearchOnNewItems; }
         set
         {
            Manager.DoImagesearchOnNewItems = value;
            OnPropertyChanged("DoImagesearchOnNewItems");
         }
      }

      /// <summary>
      /// The type that the files of an added folder get.
      /// </summary>
      public MovieType NewItemsType
      {
         get { return newItemsType; }
         set
         {
            newItemsType = value;
            OnPropertyChanged("NewItemsType");
         }
      }

      public IEnumerable<MovieType> MovieTypes
      {
         get { return Enum.GetValues(typeof(MovieType)).Cast<MovieType>(); }
      }

      #endregion

      #region Commands

      public InjectionCommand AddFolderCommand { get; private set; }
      /// <summary>
      /// Pauses or resumes the workers; resuming gives every idle worker its next item.
      /// </summary>
      public InjectionCommand ToggleWorkCommand { get; private set; }
      /// <summary>
      /// Finishes an UpdateItemViewModel as it is.
      /// </summary>
      public InjectionCommand FinishItemCommand { get; private set; }
      /// <summary>
      /// Ends the editing and hands the finished items to the index.
      /// </summary>
      public InjectionCommand FinishEditingCommand { get; private set; }

      #endregion

      public override void InitShell()
      {
         AddFolderCommand = new InjectionCommand(param =>
         {
            string directory;
            if (UserPromtHelper.Current.PromptOpenFolder(out directory, false, "Add a folder of media files"))
            {
               Manager.AddNewItemsRange(directory, NewItemsType);
            }
         });
         ToggleWorkCommand = new InjectionCommand(param =>
         {
            Manager.ToggleWork();
            paused = !paused;
            // Poke does not look at the pause, so it is only called on resuming.
            if (!paused)
            {
               Manager.Poke();
            }
         });
         FinishItemCommand = new InjectionCommand(param => Manager.Finish(((UpdateItemViewModel)param).Inner), param => param is UpdateItemViewModel);
         FinishEditingCommand = new InjectionCommand(param => Manager.FinishEditing());
      }
   }
}
