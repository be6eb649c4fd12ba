using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using MovieMan.Settings;

namespace MovieMan.ViewModel
{
   /// <summary>
   /// The items of the playlist shown in the main window, their selection, and what opens them.
   /// </summary>
   public class MediaFilePlaylistItemsViewModel : ViewModelBase
   {
      private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      private MediaFilePlaylistViewModelBase currentPlaylist;

      public MediaFilePlaylistItemsViewModel()
      {
         SelectedItems = new ObservableCollection<MediaFileListViewModel>();
      }

      /// <summary>
      /// Gets or sets the playlist whose items are shown; a new playlist starts without selection.
      /// </summary>
      public MediaFilePlaylistViewModelBase CurrentPlaylist
      {
         get { return currentPlaylist; }
         set
         {
            // The right-click that opens a fixed playlist's "Add selected files" shows that
            // playlist first, so the selection left behind is kept for it.
            SelectedBefore = SelectedItems.ToList();
            currentPlaylist = value;
            SelectedItems.Clear();
            OnPropertyChanged("CurrentPlaylist");
         }
      }

      /// <summary>
      /// Gets the selected items of the current playlist; the view keeps it in step with its list.
      /// </summary>
      public ObservableCollection<MediaFileListViewModel> SelectedItems { get; private set; }

      /// <summary>
      /// Gets the items that were selected when the current playlist was shown.
      /// </summary>
      public List<MediaFileListViewModel> SelectedBefore { get; private set; }

      /// <summary>
      /// Gets the output manager, whose saved scripts the context menu runs on the selected items.
      /// Read when the menu first binds, so the scripts are not loaded while the window is built.
      /// </summary>
      public Output.OutputManagerViewModel OutputManager
      {
         get { return Output.OutputManagerViewModel.Current; }
      }

      /// <summary>
      /// Edits or plays the item (parameter), as the media file activation setting says.
      /// </summary>
      public InjectionCommand ActivateItemCommand { get; private set; }

      public InjectionCommand EditItemCommand { get; private set; }

      public InjectionCommand PlayItemCommand { get; private set; }

      /// <summary>
      /// Edits all selected items together.
      /// </summary>
      public InjectionCommand EditSelectedItemsCommand { get; private set; }

      /// <summary>
      /// Takes the selected items out of the current playlist, if it is a fixed one.
      /// </summary>
      public InjectionCommand RemoveFromPlaylistCommand { get; private set; }

      public override void InitShell()
      {
         ActivateItemCommand = new InjectionCommand(x =>
         {
            if (ProgramSettings.Current.MediaFileActivationAction == ActivationAction.Play)
               Play((MediaFileViewModel)x);
            else
               Edit((MediaFileViewModel)x);
         }, x => x is MediaFileViewModel);
         EditItemCommand = new InjectionCommand(x => Edit((MediaFileViewModel)x), x => x is MediaFileViewModel);
         PlayItemCommand = new InjectionCommand(x => Play((MediaFileViewModel)x), x => x is MediaFileViewModel);
         EditSelectedItemsCommand = new InjectionCommand(x => EditSelected(), x =>
         {
            CheckLateCommandListeningInit();
            return SelectedItems.Count > 0;
         });
         RemoveFromPlaylistCommand = new InjectionCommand(
            x => ((FixedElementsPlaylistViewModel)CurrentPlaylist).RemoveMediaFiles(SelectedItems.ToList()),
            x =>
            {
               CheckLateCommandListeningInit();
               return CurrentPlaylist is FixedElementsPlaylistViewModel && SelectedItems.Count > 0;
            });
      }

      protected override void DoLateCommandListeningInit()
      {
         EditSelectedItemsCommand.ListenOn(SelectedItems, x => x.Count, Controller.Current.UiDispatcher);
         RemoveFromPlaylistCommand.ListenOn(SelectedItems, x => x.Count, Controller.Current.UiDispatcher);
         RemoveFromPlaylistCommand.ListenOn(this, x => x.CurrentPlaylist, Controller.Current.UiDispatcher);

         base.DoLateCommandListeningInit();
      }

      /// <summary>
      /// Opens the single file editing window on the file; edits go straight to the file.
      /// </summary>
      private void Edit(MediaFileViewModel item)
      {
         // The editing window is no IView, so its view model is set here.
         Window window = Controller.Current.InitRegisteredWindowKind(WindowKind.SingleFileEditingWindow);
         window.DataContext = new MediaFileEditingViewModel(item.Inner);
         window.ShowDialog();
      }

      /// <summary>
      /// Opens the file in the program the system associates with it.
      /// </summary>
      private void Play(MediaFileViewModel item)
      {
         try
         {
            Process.Start(new ProcessStartInfo(item.File) { UseShellExecute = true });
         }
         catch (Exception e)
         {
            Logger.Error(string.Format("Could not play {0}", item.File), e);
            Controller.Current.MessageQueue.AddMessage(new Message(string.Format("Could not play {0}.", item.FileNameExtension))
            {
               AutoDeleteTime = TimeSpan.FromSeconds(5.0)
            });
         }
      }

      /// <summary>
      /// Opens the multi file editing window on the selected files; its apply writes the ticked
      /// values to all of them.
      /// </summary>
      private void EditSelected()
      {
         Window window = Controller.Current.InitRegisteredWindowKind(WindowKind.MultiFileEditingWindow);
         window.DataContext = new MultiMediaFileRepresentationViewModel(SelectedItems.ToList());
         window.ShowDialog();
      }
   }
}
