using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using FenraNix;
using FenraNix.Collections;
using MovieMan.Model;
using MovieMan.Model.Interop.Vlc;
using MovieMan.Model.Monitoring;
using MovieMan.Model.Updater;
using MovieMan.Model.Updater.Thetvdb;
using MovieMan.Settings;
using Ookii.Dialogs.Wpf;
using MovieMan.View;

namespace MovieMan.ViewModel
{
  /// <summary>
  /// ViewModel class for the <see cref="ProgramSettings"/> singleton.
  /// </summary>
  public class ProgramSettingsViewModel : ViewModelBase, IEditable
  {
    /// <summary>
    /// The available movie websearch locales.
    /// </summary>
    public static readonly List<string> StaticMovieWebsearchLocales = new List<string>() { "de", "en", "fr" };

    #region constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ProgramSettingsViewModel"/> class.
    /// </summary>
    public ProgramSettingsViewModel()
      : base()
    {
      // Built once per view model from ThetvdbLanguages, so a series locale chosen in the view is
      // always one of these codes.
      this.seriesWebsearchLocales = (from x in ThetvdbLanguages.Languages select x.Code).ToList();
      // Lists every ActivationAction value in enum order for a selection list.
      this.activationActions = (from x in Enum.GetValues(typeof(ActivationAction)).Cast<ActivationAction>() select x).ToList();
      // The snapshot is taken before the commands exist; Cancel restores to the state at
      // construction or at the last Save, but for a changed or moved main index file.
      this.BeginEdit();
      this.InitShell();
    }
    #endregion
    #region settings properties
    /// <summary>
    /// Gets or sets a value that indicates whether the images should be downloaded automatically.
    /// </summary>
    public bool AutomaticallyDownloadImages
    {
      get { return this.Inner.AutomaticallyDownloadImages; }
      set
      {
        this.Inner.AutomaticallyDownloadImages = value;
        this.OnPropertyChanged("AutomaticallyDownloadImages");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the <see cref="MediaFile"/> tile view lazy-loads its images.
    /// </summary>
    public bool FastTileViewDrawing
    {
      get { return this.Inner.FastTileViewDrawing; }
      set
      {
        this.Inner.FastTileViewDrawing = value;
        this.OnPropertyChanged("FastTileViewDrawing");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the program should analyze newly added <see cref="MediaFile"/>s.
    /// </summary>
    public bool DoAnalyze
    {
      get { return this.Inner.DoAnalyze; }
      set
      {
        this.Inner.DoAnalyze = value;
        this.OnPropertyChanged("DoAnalyze");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the program's index should be saved.
    /// </summary>
    public bool DoNotSaveIndex
    {
      get { return this.Inner.DoNotSaveIndex; }
      set
      {
        this.Inner.DoNotSaveIndex = value;
        this.OnPropertyChanged("DoNotSaveIndex");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the program's settings might be saved.
    /// </summary>
    public bool DoNotSaveSettings
    {
      get { return this.Inner.DoNotSaveSettings; }
      set
      {
        this.Inner.DoNotSaveSettings = value;
        this.OnPropertyChanged("DoNotSaveSettings");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates where the images should be saved.
    /// </summary>
    public ArtworkDownloadBehaviour ImageDownloadLocationBehaviour
    {
      get { return this.Inner.ImageDownloadLocationBehaviour; }
      set
      {
        this.Inner.ImageDownloadLocationBehaviour = value;
        this.OnPropertyChanged("ImageDownloadLocationBehaviour");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates which image size should be downloaded automatically.
    /// </summary>
    public ImageSize ImageDownloadSizeBehaviour
    {
      get { return this.Inner.ImageDownloadSizeBehaviour; }
      set
      {
        this.Inner.ImageDownloadSizeBehaviour = value;
        this.OnPropertyChanged("ImageDownloadSizeBehaviour");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating how many images are downloaded automatically.
    /// </summary>
    public AutomaticArtworkQualityDownloadBehaviour ImageQualityDownloadBehaviour
    {
      get { return this.Inner.ImageQualityDownloadBehaviour; }
      set
      {
        this.Inner.ImageQualityDownloadBehaviour = value;
        this.OnPropertyChanged("ImageQualityDownloadBehaviour");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating which image quality is downloaded automatically.
    /// </summary>
    public AutomaticArtworkQuantityDownloadBehaviour ImageQuantityDownloadBehaviour
    {
      get { return this.Inner.ImageQuantityDownloadBehaviour; }
      set
      {
        this.Inner.ImageQuantityDownloadBehaviour = value;
        this.OnPropertyChanged("ImageQuantityDownloadBehaviour");
      }
    }

    /// <summary>
    /// Gets or sets a value that lists recognized <see cref="MediaFile"/> extensions.
    /// </summary>
    public List<string> MediaFileExtensions
    {
      // The list is returned by reference, so changes to its items change the settings at once,
      // without a notification.
      get { return this.Inner.MediaFileExtensions; }
      set
      {
        this.Inner.MediaFileExtensions = value;
        this.OnPropertyChanged("MediaFileExtensions");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates the series thetvdb language.
    /// </summary>
    public string SeriesWebsearchLocale
    {
      get { return this.Inner.SeriesWebsearchLocale; }
      set
      {
        this.Inner.SeriesWebsearchLocale = value;
        this.OnPropertyChanged("SeriesWebsearchLocale");
      }
    }

    /// <summary>
    /// Gets or sets the vlc executable path.
    /// </summary>
    public string VlcPath
    {
      get { return this.Inner.VlcPath; }
      set
      {
        this.Inner.VlcPath = value;
        this.OnPropertyChanged("VlcPath");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates the websearch language for images.
    /// </summary>
    public string WebsearchImageLocale
    {
      get { return this.Inner.WebsearchImageLocale; }
      set
      {
        this.Inner.WebsearchImageLocale = value;
        this.OnPropertyChanged("WebsearchImageLocale");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates the websearch language.
    /// </summary>
    public string WebsearchLocale
    {
      get { return this.Inner.WebsearchLocale; }
      set
      {
        this.Inner.WebsearchLocale = value;
        this.OnPropertyChanged("WebsearchLocale");
      }
    }

    /// <summary>
    /// Gets or sets a value which indicates whether directory monitoring is enabled.
    /// </summary>
    public bool IsMonitoringEnabled
    {
      get { return this.Inner.IsMonitoringEnabled; }
      set
      {
        this.Inner.IsMonitoringEnabled = value;
        this.OnPropertyChanged("IsMonitoringEnabled");
      }
    }

    /// <summary>
    /// Gets or sets a value which indicates if the monitoring shall rescan in a defined interval.
    /// </summary>
    public bool IsMonitoringContinuous
    {
      get { return this.Inner.IsMonitoringContinuous; }
      set
      {
        this.Inner.IsMonitoringContinuous = value;
        this.OnPropertyChanged("IsMonitoringContinuous");
      }
    }

    /// <summary>
    /// Gets or sets the monitored directories.
    /// </summary>
    public ObservableCollection<MonitoredDirectory> MonitoredDirectories
    {
      // Adds and removes from the commands act directly on the live settings collection; Cancel
      // undoes them only by restoring the snapshot.
      get { return this.Inner.MonitoredDirectories; }
      set
      {
        this.Inner.MonitoredDirectories = value;
        this.OnPropertyChanged("MonitoredDirectories");
      }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether unused artwork should be deleted on item remove.
    /// </summary>
    public bool DoDeleteUnusedArtworkOnItemRemove
    {
      get { return this.Inner.DoDeleteUnusedArtworkOnItemRemove; }
      set
      {
        this.Inner.DoDeleteUnusedArtworkOnItemRemove = value;
        this.OnPropertyChanged("DoDeleteUnusedArtworkOnItemRemove");
      }
    }

    /// <summary>
    /// Gets or sets the activation action.
    /// </summary>
    public ActivationAction MediaFileActivationAction
    {
      get { return this.Inner.MediaFileActivationAction; }
      set
      {
        this.Inner.MediaFileActivationAction = value;
        this.OnPropertyChanged("MediaFileActivationAction");
      }
    }

    /// <summary>
    /// Gets or sets the main index file location.
    /// </summary>
    public string MediaIndexFileLocation
    {
      get { return this.Inner.MediaIndexFileLocation; }
      set
      {
        this.Inner.MediaIndexFileLocation = value;
        this.OnPropertyChanged("MediaIndexFileLocation");
      }
    }

    /// <summary>
    /// Gets the possible activation actions.
    /// </summary>
    public List<ActivationAction> ActivationActions { get { return this.activationActions; } }

    /// <summary>
    /// Gets all available series websearch locales.
    /// </summary>
    public List<string> SeriesWebsearchLocales { get { return this.seriesWebsearchLocales; } }

    /// <summary>
    /// Gets all available movie websearch locales.
    /// </summary>
    public List<string> MovieWebsearchLocales { get { return ProgramSettingsViewModel.StaticMovieWebsearchLocales; } }

    /// <summary>
    /// Gets a string representing the current application version.
    /// </summary>
    public string ApplicationVersion { get { return ProgramUpdater.CurrentVersion.ToString(); } }
    #endregion
    #region ICommand properties
    /// <summary>
    /// Gets a command that represents the save action.
    /// </summary>
    public InjectionCommand SaveCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command that represents the cancel (abort changes) action.
    /// </summary>
    public InjectionCommand CancelCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command that represents the save and exit action.
    /// </summary>
    public InjectionCommand SaveAndExitCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command which adds a monitored directory.
    /// </summary>
    public InjectionCommand AddMonitoredDirectoryCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command which removes a monitored directory.
    /// </summary>
    public InjectionCommand RemoveMonitoredDirectoryCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command which changes the main index file.
    /// </summary>
    public InjectionCommand ChangeMainIndexFileCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command which moves the main index file.
    /// </summary>
    public InjectionCommand MoveMainIndexFileCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command which detects vlc.
    /// </summary>
    public InjectionCommand DetectVlcCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets a command which browses vlc.
    /// </summary>
    public InjectionCommand BrowseVlcCommand
    {
      get;
      private set;
    }
    #endregion
    #region private fields
    private readonly List<string> seriesWebsearchLocales;
    private readonly List<ActivationAction> activationActions;

    private ProgramSettings revertChangesClone;
    #endregion
    #region IWrapper private properties
    /// <summary>
    /// Gets or sets the inner wrapped <see cref="ProgramSettings"/> singleton.
    /// </summary>
    private ProgramSettings Inner { get { return ProgramSettings.Current; } }
    #endregion
    #region IWrapper implementation
    /// <summary>
    /// Inits the shell of the <see cref="ProgramSettingsViewModel"/>.
    /// </summary>
    public override void InitShell()
    {
      this.CancelCommand = new InjectionCommand((param) =>
      {
        // Changes are reverted before the window is closed, so the singleton holds the snapshot
        // values once the window is gone.
        this.EndEdit(true);
        Controller.Current.RequestCloseTopLevelWindow();
      });

      this.SaveCommand = new InjectionCommand((param) =>
      {
        // After saving, a fresh snapshot is taken, so a later Cancel reverts only to the state as
        // of this save.
        this.EndEdit(false);
        this.BeginEdit();
      });

      this.SaveAndExitCommand = new InjectionCommand((param) =>
      {
        // The fresh snapshot makes the revert that follows the closed dialog restore the saved
        // state.
        this.EndEdit(false);
        this.BeginEdit();
        Controller.Current.RequestCloseTopLevelWindow();
      });

      this.AddMonitoredDirectoryCommand = new InjectionCommand((x) => this.AddMonitoredDirectory());
      // A null parameter is ignored; any other type fails the cast and throws.
      this.RemoveMonitoredDirectoryCommand = new InjectionCommand((x) =>
      {
        if (x != null)
        {
          this.MonitoredDirectories.Remove((MonitoredDirectory)x);
        }
      });
      this.ChangeMainIndexFileCommand = new InjectionCommand((x) => this.ChangeMainIndexFile());
      this.MoveMainIndexFileCommand = new InjectionCommand((x) => this.MoveMainIndexFile());
      this.DetectVlcCommand = new InjectionCommand((x) => this.DetectVlc());
      this.BrowseVlcCommand = new InjectionCommand((x) => this.BrowseVlc());
    }

    /// <summary>
    ///  Ends editing of the <see cref="ProgramSettingsViewModel"/> object.
    /// </summary>
    /// <param name="revertChanges">If set to true any changes made to the object are dismissed.</param>
    public void EndEdit(bool revertChanges)
    {
      if (revertChanges)
      {
        // All public ProgramSettings properties are copied by reflection, so new settings take
        // part in Cancel without any change here.
        foreach (PropertyInfo pi in typeof(ProgramSettings).GetProperties())
        {
          try
          {
            if (pi.CanWrite)
            {
              // Values are copied as they stand; a collection property gets the snapshot's own
              // instance, not a fresh copy.
              pi.SetValue(ProgramSettings.Current, pi.GetValue(this.revertChangesClone, null), null);

              // Notifications are raised only for names that this view model also exposes, so
              // bindings refresh only for those settings.
              if (typeof(ProgramSettingsViewModel).GetProperty(pi.Name) != null)
              {
                this.OnPropertyChanged(pi.Name);
              }
            }
          }
          catch
          {
          }
        }
      }
      else
      {
        // Saving comes before the change notification, so listeners see settings that are already
        // on disk.
        this.Inner.Save();
        this.Inner.InvokeSettingsChanged();
      }
    }

    /// <summary>
    /// Begins editing of the <see cref="ProgramSettingsViewModel"/> object.
    /// </summary>
    public void BeginEdit()
    {
      // A deep clone is needed because several settings are mutable collections; a shallow copy
      // would share them with the live settings and Cancel would not undo edits made to them.
      this.revertChangesClone = ProgramSettings.Current.DeepClone();
    }
    #endregion
    #region SettingsViewModel methods
    /// <summary>
    /// Changes the main index file interactivly.
    /// </summary>
    private void ChangeMainIndexFile()
    {
      List<string> locations;

      Dictionary<string, string> extensionFilter = new Dictionary<string, string>()
      {
        { "Index files", "*.xml" },
        { "All files", "*.*" }
      };

      if (UserPromtHelper.Current.PromptOpenFile(out locations, false, "Search your new (old) main index file", extensionFilter))
      {
        // Only the first selected file is used, since multiple selection is off. The snapshot
        // takes it too, so cancelling the settings keeps the index file now in use.
        this.MediaIndexFileLocation = locations[0];
        this.revertChangesClone.MediaIndexFileLocation = locations[0];

        bool dialogResult;

        // A task dialog is shown where the OS supports it; otherwise a Yes/No message box with Yes
        // as the default asks the same question.
        if (TaskDialog.OSSupportsTaskDialogs)
        {
          TaskDialog td = new TaskDialog()
          {
            ButtonStyle = TaskDialogButtonStyle.Standard,
            Content = "You changed your main index file. Would you like to reload playlists and files? "
            + "Click reload if the contents of the index file changed. If you choose to cancel, "
            + "the new main index file may be overwritten at the programm exit.",
            MainInstruction = "Reload all media files?"
          };

          TaskDialogButton buttonOk = new TaskDialogButton("Reload contents");
          TaskDialogButton buttonCancel = new TaskDialogButton(ButtonType.Cancel);

          td.Buttons.Add(buttonOk);
          td.Buttons.Add(buttonCancel);

          dialogResult = td.ShowDialog() == buttonOk;
        }
        else
        {
          dialogResult = MessageBox.Show("You changed your main index file. Would you like to reload playlists and files? "
            + "Click reload if the contents of the index file changed. If you choose to cancel, "
            + "the new main index file may be overwritten at the programm exit.",
            "Reload all media files?",
            MessageBoxButton.YesNo,
            MessageBoxImage.Asterisk,
            MessageBoxResult.Yes) == MessageBoxResult.Yes;
        }

        if (dialogResult)
        {
          // The index view model is reloaded only on an explicit confirmation; cancelling keeps
          // the current contents in memory.
          Controller.Current.ReloadIndexViewModel();
        }
      }
    }

    /// <summary>
    /// Moves the main index file interactivly.
    /// </summary>
    private void MoveMainIndexFile()
    {
      string dest;

      Dictionary<string, string> extensionFilter = new Dictionary<string, string>()
      {
        { "Index files", "*.xml" },
        { "All files", "*.*" }
      };

      if (UserPromtHelper.Current.PromptFileSave(out dest, "Search your new (old) main index file", extensionFilter))
      {
        bool success = false;
        bool aborted = false;

        // The move is retried until it succeeds or the user declines, and each failure shows the
        // exception type and message.
        while (!success && !aborted)
        {
          try
          {
            File.Move(this.MediaIndexFileLocation, dest);
            success = true;
          }
          catch (Exception ex)
          {
            if (TaskDialog.OSSupportsTaskDialogs)
            {
              TaskDialog td = new TaskDialog()
              {
                Content = string.Format("{0}: {1}", ex.GetType().Name, ex.Message),
                MainInstruction = "The file tranfer failed. Would you like to try again?"
              };

              TaskDialogButton buttonOk = new TaskDialogButton("Retry");
              TaskDialogButton buttonCancel = new TaskDialogButton(ButtonType.Cancel);

              td.Buttons.Add(buttonOk);
              td.Buttons.Add(buttonCancel);

              // Any result other than Retry, including closing the dialog, counts as abort.
              if (td.ShowDialog() != buttonOk)
              {
                aborted = true;
              }

            }
            else
            {
              aborted = MessageBox.Show(string.Format("An error occured while moving your file. Would you like to retry?\n{0}: {1}", ex.GetType().Name, ex.Message)
                , "Retry moving?"
                , MessageBoxButton.YesNo) != MessageBoxResult.Yes;
            }
          }
        }

        if (success)
        {
          // The stored location changes only after a successful move, so the setting never points
          // at a file that was not moved. The snapshot takes it too, as the old path is gone.
          this.MediaIndexFileLocation = dest;
          this.revertChangesClone.MediaIndexFileLocation = dest;
        }
      }
    }

    /// <summary>
    /// Adds a monitored directory interactivly.
    /// </summary>
    private void AddMonitoredDirectory()
    {
      string directory;

      if (UserPromtHelper.Current.PromptOpenFolder(out directory, false, "Select a folder to monitor"))
      {
        // New folders are added with MovieType.Unspecified; picking the same folder twice adds a
        // second entry.
        this.MonitoredDirectories.Add(new MonitoredDirectory(directory, MovieType.Unspecified));
      }
    }

    /// <summary>
    /// Lets the user pick the vlc executable; cancelling leaves VlcPath unchanged.
    /// </summary>
    private void BrowseVlc()
    {
      List<string> locations;

      Dictionary<string, string> extensionFilter = new Dictionary<string, string>()
      {
        { "Vlc executable", "vlc.exe" },
        { "All files", "*.*" }
      };

      if (UserPromtHelper.Current.PromptOpenFile(out locations, false, "Select vlc.exe", extensionFilter))
      {
        this.VlcPath = locations.First();
      }
    }

    private void DetectVlc()
    {
      ScreenshotReciever receiver = new ScreenshotReciever();

      // When detection fails, the user browses for the executable by hand instead.
      if (!receiver.DetectVlc())
      {
        this.BrowseVlc();
      }
      else
      {
        this.OnPropertyChanged("VlcPath");
      }
    }
    #endregion
  }
}
