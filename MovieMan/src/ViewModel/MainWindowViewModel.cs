/*
 * Backs the main window. InitShell creates the commands, which forward to the index view model,
 * the navigator or the window factory on Controller.Current. Results are reported through
 * Controller.Current.MessageQueue. Three static Guids tag the save, monitor and download messages,
 * so a newer message can replace an older one instead of piling up. The updateHandler passes
 * update events from the registered update manager to the index's ApplyUpdaterCommand. Both
 * updater-opening paths register it before opening, and UnregisterUpdater detaches it.
 * DoStartUpTasks subscribes to the directory monitor and the image download queue, whose events
 * drive the monitor and download messages.
 */
using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using FenraNix.Interop;
using MovieMan.Extensions;
using MovieMan.Model;
using MovieMan.Model.Monitoring;
using MovieMan.Model.Updater;
using MovieMan.Properties;
using MovieMan.Settings;
using MovieMan.View;
using MovieMan.View.Updater;
using MovieMan.ViewModel.Updater;
namespace MovieMan.ViewModel
{
	public class MainWindowViewModel : ViewModelBase
	{
		private readonly ShellHelper helper = new ShellHelper();
		/// <summary>
		/// Created once in the constructor so the same delegate instance is added and removed; a
		/// fresh lambda at each call would not match on removal.
		/// </summary>
		private readonly EventHandler<UpdateItemsEventArgs> updateHandler;
		private bool hasDetail;
		private InjectionCommand openUpdaterEmptyCommand;
		private InjectionCommand importIndexCommand;
		private InjectionCommand exportIndexCommand;
		private InjectionCommand showSettingsCommand;
		private InjectionCommand showLogCommand;
		private InjectionCommand clearLogCommand;
		private InjectionCommand setPlaylistViewCommand;
		private InjectionCommand applicationStartupCommand;
		private InjectionCommand deleteUnneededArtworkCommand;
		private InjectionCommand clearCacheCommand;
		private InjectionCommand getOpenedMediaFilesCommand;
		private InjectionCommand openScriptingCommand;
		private InjectionCommand openExplorerCommand;
		private InjectionCommand saveIndexCommand;
		private InjectionCommand readIndexCommand;
		private InjectionCommand selectAllCommand;
		private InjectionCommand deselectAllCommand;
		private InjectionCommand newDumbPlaylistCommand;
		private InjectionCommand newSmartPlaylistCommand;
		private InjectionCommand openAboutBoxCommand;
		/// <summary>
		/// New per process run; these values exist only to find and remove this class's own
		/// messages in the queue.
		/// </summary>
		private static readonly Guid MonitorMessageGuid = Guid.NewGuid();
		private static readonly Guid DownloadQueueMessageGuid = Guid.NewGuid();
		private static readonly Guid SaveMessageGuid = Guid.NewGuid();
		public MainWindowViewModel()
		{
			updateHandler = ((object sender, UpdateItemsEventArgs args) => Controller.Current.IndexViewModel.ApplyUpdaterCommand.Execute(args));
		}
		public bool HasDetail
		{
			get
			{
				return hasDetail;
			}
			set
			{
				hasDetail = value;
				OnPropertyChanged("HasDetail");
			}
		}
		/// <summary>
		/// The command setters raise no change notification, so a binding that reads a command
		/// before InitShell assigns it keeps the null value.
		/// </summary>
		public InjectionCommand OpenUpdaterEmptyCommand
		{
			get
			{
				return openUpdaterEmptyCommand;
			}
			set
			{
				openUpdaterEmptyCommand = value;
			}
		}
		public InjectionCommand ImportIndexCommand
		{
			get
			{
				return importIndexCommand;
			}
			set
			{
				importIndexCommand = value;
			}
		}
		public InjectionCommand ExportIndexCommand
		{
			get
			{
				return exportIndexCommand;
			}
			set
			{
				exportIndexCommand = value;
			}
		}
		public InjectionCommand ShowSettingsCommand
		{
			get
			{
				return showSettingsCommand;
			}
			set
			{
				showSettingsCommand = value;
			}
		}
		public InjectionCommand ShowLogCommand
		{
			get
			{
				return showLogCommand;
			}
			set
			{
				showLogCommand = value;
			}
		}
		public InjectionCommand ClearLogCommand
		{
			get
			{
				return clearLogCommand;
			}
			set
			{
				clearLogCommand = value;
			}
		}
		public InjectionCommand SetPlaylistViewCommand
		{
			get
			{
				return setPlaylistViewCommand;
			}
			private set
			{
				setPlaylistViewCommand = value;
			}
		}
		public InjectionCommand ApplicationStartupCommand
		{
			get
			{
				return applicationStartupCommand;
			}
			private set
			{
				applicationStartupCommand = value;
			}
		}
		public InjectionCommand DeleteUnneededArtworkCommand
		{
			get
			{
				return deleteUnneededArtworkCommand;
			}
			private set
			{
				deleteUnneededArtworkCommand = value;
			}
		}
		public InjectionCommand ClearCacheCommand
		{
			get
			{
				return clearCacheCommand;
			}
			private set
			{
				clearCacheCommand = value;
			}
		}
		public InjectionCommand GetOpenedMediaFilesCommand
		{
			get
			{
				return getOpenedMediaFilesCommand;
			}
			private set
			{
				getOpenedMediaFilesCommand = value;
			}
		}
		public InjectionCommand OpenScriptingCommand
		{
			get
			{
				return openScriptingCommand;
			}
			private set
			{
				openScriptingCommand = value;
			}
		}
		public InjectionCommand OpenExplorerCommand
		{
			get
			{
				return openExplorerCommand;
			}
			private set
			{
				openExplorerCommand = value;
			}
		}
		public InjectionCommand SaveIndexCommand
		{
			get
			{
				return saveIndexCommand;
			}
			private set
			{
				saveIndexCommand = value;
			}
		}
		public InjectionCommand ReadIndexCommand
		{
			get
			{
				return readIndexCommand;
			}
			private set
			{
				readIndexCommand = value;
			}
		}
		public InjectionCommand SelectAllCommand
		{
			get
			{
				return selectAllCommand;
			}
			private set
			{
				selectAllCommand = value;
			}
		}
		public InjectionCommand DeselectAllCommand
		{
			get
			{
				return deselectAllCommand;
			}
			private set
			{
				deselectAllCommand = value;
			}
		}
		public InjectionCommand NewDumbPlaylistCommand
		{
			get
			{
				return newDumbPlaylistCommand;
			}
			private set
			{
				newDumbPlaylistCommand = value;
			}
		}
		public InjectionCommand NewSmartPlaylistCommand
		{
			get
			{
				return newSmartPlaylistCommand;
			}
			private set
			{
				newSmartPlaylistCommand = value;
			}
		}
		public InjectionCommand OpenAboutBoxCommand
		{
			get
			{
				return openAboutBoxCommand;
			}
			private set
			{
				openAboutBoxCommand = value;
			}
		}
		public void UnregisterUpdater()
		{
			Controller.Current.RegisteredUpdateManager.UpdateItems -= this.updateHandler;
		}
		public void RegisterUpdater()
		{
			// A standard event stores one subscription per call, and each UnregisterUpdater call
			// removes one of them.
			Controller.Current.RegisteredUpdateManager.UpdateItems += this.updateHandler;
		}
		/// <summary>
		/// Assigns every command property; until this runs, each of them is null.
		/// </summary>
		public override void InitShell()
		{
			this.OpenUpdaterEmptyCommand = new InjectionCommand(delegate(object x)
			{
				this.OpenUpdaterEmpty();
			});
			this.ShowLogCommand = new InjectionCommand(new Action<object>(this.ShowLog));
			this.ShowSettingsCommand = new InjectionCommand(new Action<object>(this.ShowSettings));
			this.ClearLogCommand = new InjectionCommand(new Action<object>(this.EmptyLog));
			this.ExportIndexCommand = new InjectionCommand(new Action<object>(this.ExportIndex));
			this.ImportIndexCommand = new InjectionCommand(new Action<object>(this.ImportIndex));
			this.SetPlaylistViewCommand = new InjectionCommand(delegate(object param)
			{
				// The parameter must be a boxed MainViewKind; any other type throws
				// InvalidCastException, and null throws NullReferenceException when unboxed.
				this.SetPlaylistView((MainViewKind)param);
			});
			this.ApplicationStartupCommand = new InjectionCommand(delegate(object x)
			{
				this.DoStartUpTasks();
			});
			this.DeleteUnneededArtworkCommand = new InjectionCommand(delegate(object x)
			{
				this.DeleteUnneededArtwork();
			});
			this.ClearCacheCommand = new InjectionCommand(delegate(object x)
			{
				this.ClearCache();
			});
			this.GetOpenedMediaFilesCommand = new InjectionCommand(delegate(object x)
			{
				this.DeferOpenedMediaFiles();
			});
			this.OpenScriptingCommand = new InjectionCommand(delegate(object x)
			{
				this.OpenScripting();
			});
			this.OpenExplorerCommand = new InjectionCommand(delegate(object x)
			{
				int? id;
				// Any parameter that is not a boxed int, null included, starts the explorer with
				// no id argument.
				if (!(x is int))
				{
					id = null;
				}
				else
				{
					id = (int)x;
				}
				this.OpenExplorer(id);
			});
			this.SaveIndexCommand = new InjectionCommand(delegate(object x)
			{
				// Returns at once; the save itself runs on a worker thread.
				this.SaveIndexAsync();
			});
			this.ReadIndexCommand = new InjectionCommand(delegate(object x)
			{
				Controller.Current.IndexViewModel.ReadIndexCommand.Execute(null);
			});
			this.SelectAllCommand = new InjectionCommand(delegate(object x)
			{
				Controller.Current.Navigator.SelectAll();
			});
			this.DeselectAllCommand = new InjectionCommand(delegate(object x)
			{
				Controller.Current.Navigator.DeselectAll();
			});
			this.NewDumbPlaylistCommand = new InjectionCommand(delegate(object x)
			{
				Controller.Current.IndexViewModel.CreateDumbPlaylistCommand.Execute(null);
			});
			this.NewSmartPlaylistCommand = new InjectionCommand(delegate(object x)
			{
				Controller.Current.IndexViewModel.CreateSmartPlaylistCommand.Execute(null);
			});
			this.OpenAboutBoxCommand = new InjectionCommand(delegate(object x)
			{
				Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.AboutBox, true, new ViewModelBase[0]);
			});
		}
		/// <summary>
		/// The message is shown before the worker starts, and the completion handler replaces it
		/// with a five-second confirmation, or with a lasting notice if the save failed.
		/// </summary>
		private void SaveIndexAsync()
		{
			BackgroundWorker backgroundWorker = new BackgroundWorker();
			// Tagged with SaveMessageGuid so the completion handler can remove this exact message.
			Controller.Current.MessageQueue.AddMessage(new Message("Saving index...")
			{
				Id = MainWindowViewModel.SaveMessageGuid
			}, false);
			backgroundWorker.DoWork += delegate(object s, DoWorkEventArgs a)
			{
				// Save runs on the worker thread, and its bool return travels back through
				// a.Result.
				a.Result = Controller.Current.IndexViewModel.Save(ProgramSettings.Current.MediaIndexFileLocation);
			};
			backgroundWorker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs a)
			{
				// Error is checked first because reading a.Result after DoWork threw would
				// rethrow; && keeps Result unread in that case.
				bool saved = a.Error == null && (bool)a.Result;
				Controller.Current.MessageQueue.RemoveByGuid(MainWindowViewModel.SaveMessageGuid);
				Controller.Current.MessageQueue.AddMessage(new Message(saved ? "The index was sucessfully saved." : "The index could not be saved. See the log for details.")
				{
					AutoDeleteTime = saved ? new TimeSpan?(TimeSpan.FromSeconds(5.0)) : null
				}, false);
			};
			// When started from the UI thread, RunWorkerCompleted is raised back on that thread,
			// so the message queue is updated there.
			backgroundWorker.RunWorkerAsync();
		}
		private void OpenExplorer(int? id)
		{
			try
			{
				if (InteropRegistration.Current.IsRegistered("MovieExplorer"))
				{
					// An id of 42 passes the argument "id=42"; without an id the argument string
					// is empty.
					Process.Start(InteropRegistration.Current.GetRegistered("MovieExplorer"), (!id.HasValue) ? string.Empty : ("id=" + id));
				}
				else
				{
					// The message carries a click action that opens the explorer download URL in
					// the default handler.
					Controller.Current.MessageQueue.AddMessage(new Message("MovieExplorer is not installed. Click to download. If you already did, execute it once.", delegate
					{
						Process.Start(ProgramUpdater.ExplorerUrl);
					}), false);
				}
			}
			catch (Exception)
			{
				// Any exception, from the registry lookup or from Process.Start, ends in this one
				// message.
				Controller.Current.MessageQueue.AddMessage(new Message("Could not start MovieExplorer. You may execute it once before using this features"), false);
			}
		}
		private void OpenScripting()
		{
			Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.OutputManagerWindow, false, new ViewModelBase[]
			{
				Output.OutputManagerViewModel.Current
			});
		}
		private void DeferOpenedMediaFiles()
		{
			Controller.Current.IndexViewModel.GetOpenedMediaFilesCommand.Execute(null);
		}
		private void DeleteUnneededArtwork()
		{
			// The paths referenced by index entries are compared against every .jpg file found
			// under the artwork directory.
			IEnumerable<string> usedPaths = Controller.Current.IndexViewModel.GetArtworkFilePaths();
			IEnumerable<string> existingPaths = from x in FileSystemHelper.Helper.SearchMediaFilesRecursive(ReadonlyData.Data.ArtworkDirectory, new List<string>
			{
				".jpg"
			}, false, true)
			select x.MainFile;
			int failedCount = 0;
			// Except compares paths as exact strings, so a used path written with different casing
			// or separators counts as unused. The list is taken before deleting, so the counts
			// below still see the deleted files.
			IEnumerable<string> unusedPaths = existingPaths.Except(usedPaths).ToList();
			foreach (string unusedPath in unusedPaths)
			{
				try
				{
					File.Delete(unusedPath);
				}
				catch (Exception)
				{
					failedCount++;
				}
			}
			// With 10 unused files and 2 failed deletions, the text reads "8 unused images
			// deleted. 2 could not be deleted."
			string messageText = (failedCount <= 0) ? string.Format("{0} unused images deleted.", unusedPaths.Count<string>()) : string.Format("{0} unused images deleted. {1} could not be deleted.", unusedPaths.Count<string>() - failedCount, failedCount);
			Controller.Current.MessageQueue.AddMessage(new Message(messageText)
			{
				AutoDeleteTime = TimeSpan.FromSeconds(5.0)
			}, false);
		}
		private void ClearCache()
		{
			// Lists only files directly inside the cache directory, not subfolders; if the
			// directory is missing, this throws before any deletion and outside the try.
			string[] files = Directory.GetFiles(ReadonlyData.Data.CacheDirectory);
			int failedCount = 0;
			for (int i = 0; i < files.Length; i++)
			{
				string path = files[i];
				try
				{
					File.Delete(path);
				}
				catch (Exception)
				{
					failedCount++;
				}
			}
			// Same count arithmetic as DeleteUnneededArtwork: 5 files with 1 failure reports 4
			// deleted and 1 error.
			string messageText = (failedCount <= 0) ? string.Format("{0} unused images deleted.", files.Count<string>()) : string.Format("{0} unused images deleted. {1} errors occured.", files.Count<string>() - failedCount, failedCount);
			Controller.Current.MessageQueue.AddMessage(new Message(messageText)
			{
				AutoDeleteTime = TimeSpan.FromSeconds(5.0)
			}, false);
		}
		private void DoStartUpTasks()
		{
			if (ProgramSettings.Current.IsMonitoringEnabled)
			{
				// StartupMonitor runs before Monitor is read, and the handler is attached before
				// BeginWorking, so changes raised once the monitor works reach MonitorChanged.
				Controller.Current.IndexViewModel.StartupMonitor();
				DirectoryMonitor monitor = Controller.Current.IndexViewModel.Monitor;
				monitor.PropertyChanged += delegate(object s, PropertyChangedEventArgs a)
				{
					// Any property change on the monitor, whatever its name, reposts the message
					// with the current NewFiles list.
					this.MonitorChanged(monitor.NewFiles);
				};
				Controller.Current.IndexViewModel.Monitor.BeginWorking();
			}
			// The update check is skipped while a debugger is attached.
			if (!Debugger.IsAttached)
			{
				ProgramUpdater.Updater.CheckForUpdates();
			}
			ImageDownloadQueue.Queue.DownloadStatusChanged += delegate(object s, EventArgs a)
			{
				this.ImageDownloadStatusChanged();
			};
		}
		private void ImageDownloadStatusChanged()
		{
			string downloadStatus = ImageDownloadQueue.Queue.DownloadStatus;
			// The previous download message is removed first, so at most one is shown; a null or
			// empty status just clears it.
			Controller.Current.MessageQueue.RemoveByGuid(MainWindowViewModel.DownloadQueueMessageGuid);
			if (!string.IsNullOrEmpty(downloadStatus))
			{
				Message message = new Message(downloadStatus)
				{
					Id = MainWindowViewModel.DownloadQueueMessageGuid
				};
				// Only this exact status text expires, after seven seconds; every other status
				// stays until the next change replaces it.
				if (downloadStatus == "Image download completed.")
				{
					message.AutoDeleteTime = TimeSpan.FromSeconds(7.0);
				}
				Controller.Current.MessageQueue.AddMessage(message, true);
			}
		}
		private void MonitorChanged(List<MediaFileSuggestion> newFiles)
		{
			// The count is read when the message is built, while the click copies the list later,
			// so the updater may receive more files than the text states.
			string messageText = string.Format("{0} new files found in observed directories. Click to add them", newFiles.Count);
			Action action = delegate
			{
				// Copied under the monitor's lock, as its watcher threads go on appending to the list.
				List<MediaFileSuggestion> files;
				lock (newFiles)
				{
					files = newFiles.ToList();
				}
				this.OpenUpdaterWithNewFiles(files);
			};
			// Removing the old message first keeps a single monitor message, showing the latest
			// count.
			Controller.Current.MessageQueue.RemoveByGuid(MainWindowViewModel.MonitorMessageGuid);
			Controller.Current.MessageQueue.AddMessage(new Message(messageText, action)
			{
				Id = MainWindowViewModel.MonitorMessageGuid
			}, false);
		}
		private void OpenUpdaterWithNewFiles(IEnumerable<MediaFileSuggestion> files)
		{
			// The window is created, the handler registered and the view model filled before
			// ShowDialog, which blocks until the window closes.
			Window window = Controller.Current.InitRegisteredWindowKind(WindowKind.UpdaterWindow, new ViewModelBase[0]);
			RegisterUpdater();
			PolishedUpdateManagerViewModel polishedUpdateManagerViewModel = (PolishedUpdateManagerViewModel)Controller.Current.SearchViewModel(window, typeof(PolishedUpdateManagerViewModel));
			// Only suggestions whose Exists is true are kept; the query is lazy and is evaluated
			// when AddExistingFiles enumerates it.
			IEnumerable<MediaFileListViewModel> existingFiles = files.Where((MediaFileSuggestion x) => x.Exists).Select((MediaFileSuggestion x) => new MediaFileListViewModel(x.CreateMediaFile()));
			polishedUpdateManagerViewModel.AddExistingFiles(existingFiles, true, true, true);
			window.ShowDialog();
		}
		private void SetPlaylistView(MainViewKind view)
		{
			MediaFilePlaylistViewModelBase currentPlaylist = Controller.Current.ItemsViewModel.CurrentPlaylist;
			// With no current playlist, the view change is dropped.
			if (currentPlaylist != null)
			{
				currentPlaylist.View = view;
			}
		}
		private void ImportIndex(object obj)
		{
			List<string> fileNames;
			if (UserPromtHelper.Current.PromptOpenFile(out fileNames, false, "Select an index to import", new Dictionary<string, string>
			{
				{
					"Index files",
					"*.xml"
				},
				{
					"All files",
					"*.*"
				}
			}))
			{
				// Only the first selected file is imported.
				MediaFileIndex mediaFileIndex = MediaFileIndex.Load(fileNames[0], true);
				MediaFileIndexViewModel mediaFileIndexViewModel = new MediaFileIndexViewModel(mediaFileIndex);
				ChooseMediaFilesViewModel chooseMediaFilesViewModel = new ChooseMediaFilesViewModel();
				foreach (MediaFileListViewModel file in mediaFileIndexViewModel.AllFiles)
				{
					chooseMediaFilesViewModel.AllFiles.Add(file);
				}
				// Files are added only when the selection window reports true; they are supplied
				// together with the imported index's Series.
				if (Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.SelectFilesWindow, true, new ViewModelBase[]
				{
					chooseMediaFilesViewModel
				}))
				{
					Controller.Current.IndexViewModel.SupplyNewMediaFilesViaViewModel(chooseMediaFilesViewModel.SelectedItems, mediaFileIndex.Series);
				}
			}
		}
		private void ExportIndex(object obj)
		{
			string fileName;
			if (UserPromtHelper.Current.PromptFileSave(out fileName, "Save your index", new Dictionary<string, string>
			{
				{
					"Index files",
					"*.xml"
				},
				{
					"All files",
					"*.*"
				}
			}))
			{
				// Runs on the calling thread, and the returned bool is not reported, unlike
				// SaveIndexAsync.
				Controller.Current.IndexViewModel.Save(fileName);
			}
		}
		private void EmptyLog(object obj)
		{
			this.helper.ClearLogfile();
		}
		private void ShowSettings(object obj)
		{
			Window window = Controller.Current.InitRegisteredWindowKind(WindowKind.SettingsWindow, new ViewModelBase[0]);
			ProgramSettingsViewModel programSettingsViewModel = (ProgramSettingsViewModel)Controller.Current.SearchViewModel(window, typeof(ProgramSettingsViewModel));
			bool? dialogResult = window.ShowDialog();
			// EndEdit receives true when the dialog returned false or null, and false only after a
			// true result.
			programSettingsViewModel.EndEdit(!dialogResult.GetValueOrDefault() || !dialogResult.HasValue);
		}
		private void ShowLog(object obj)
		{
			this.helper.OpenLogfile();
		}
		private void OpenUpdaterEmpty()
		{
			UpdateSelector updateSelector = new UpdateSelector();
			// The handler is registered before Startup, so update events raised by the selector
			// reach the index.
			RegisterUpdater();
			updateSelector.Startup();
		}
	}
}
