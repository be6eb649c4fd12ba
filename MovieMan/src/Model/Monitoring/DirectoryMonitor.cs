namespace MovieMan.Model.Monitoring
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Threading;

	using MovieMan.Settings;

	/// <summary>
	/// Scans the monitored folders once on a background worker and, when continuous, watches them
	/// for created files. Found items are appended to NewFiles and announced as a "NewFiles"
	/// property change.
	/// </summary>
	public class DirectoryMonitor : INotifyPropertyChanged
	{
		private readonly BackgroundWorker worker;

		private List<MediaFileSuggestion> newFiles = new List<MediaFileSuggestion>();

		private bool reloadPending;

		public DirectoryMonitor()
		{
			// Every settings change cancels the current run and reloads.
			ProgramSettings.Current.SettingsChanged += (sender, args) => this.ReloadSettings();
			this.worker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
			this.worker.DoWork += (s, a) => this.MonitorDirectories();
			// UserState carries the property name, and it is raised on the context that started
			// the worker.
			this.worker.ProgressChanged += (s, a) => this.OnPropertyChanged((string)a.UserState);
			// A reload asked for while the worker was busy runs once the cancelled run has completed.
			this.worker.RunWorkerCompleted += (s, a) =>
			{
				if (this.reloadPending)
				{
					this.reloadPending = false;
					this.ReloadSettings();
				}
			};
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The files the index holds as they stand when called; read on every scan and new file.
		/// </summary>
		public System.Func<List<MediaFileStructure>> ExistingFiles { get; set; }

		public List<MediaFileSuggestion> NewFiles
		{
			get
			{
				lock (this.newFiles)
				{
					return this.newFiles;
				}
			}

			set
			{
				lock (this.newFiles)
				{
					this.newFiles = value;
				}
			}
		}

		private bool IsContinuousMonitoring { get; set; }

		private List<string> ValidExtensions { get; set; }

		private List<MonitoredDirectory> Directories { get; set; }

		/// <summary>
		/// ExistingFiles should be set first. If it is null, an empty list is used, so every
		/// scanned item counts as new.
		/// </summary>
		public void BeginWorking()
		{
			if (this.ExistingFiles == null)
			{
				Debug.WriteLine("Set existingfiles on directorymonitor please.");
				this.ExistingFiles = () => new List<MediaFileStructure>();
			}

			this.ReloadSettings();
		}

		public void Cancel()
		{
			if (this.worker.IsBusy)
			{
				this.worker.CancelAsync();
			}
		}

		/// <summary>
		/// CancelAsync only requests a stop, so a busy run is cancelled and the reload runs again
		/// once it has completed.
		/// </summary>
		public void ReloadSettings()
		{
			if (this.worker.IsBusy)
			{
				this.reloadPending = true;
				this.worker.CancelAsync();
				return;
			}

			// Copies, so a Type changed in the settings grid and then cancelled does not reach the monitor.
			this.Directories = ProgramSettings.Current.MonitoredDirectories.Select(x => new MonitoredDirectory(x.Directory, x.AssociatedType)).ToList();
			this.ValidExtensions = ProgramSettings.Current.MediaFileExtensions;
			this.IsContinuousMonitoring = ProgramSettings.Current.IsMonitoringContinuous;
			// Suggestions from earlier settings are dropped.
			lock (this.newFiles)
			{
				this.newFiles.Clear();
			}
			if (ProgramSettings.Current.IsMonitoringEnabled)
			{
				this.worker.RunWorkerAsync();
			}
		}

		private void MonitorDirectories()
		{
			foreach (MonitoredDirectory directory in this.Directories)
			{
				// Folders that do not exist are skipped in both passes.
				if (Directory.Exists(directory.Directory))
				{
					var foundFiles = MovieMan.Extensions.FileSystemHelper.Helper.SearchMediaFilesRecursive(directory.Directory, true, true);
					var diff = foundFiles.Except(this.ExistingFiles());
					if (diff.Count() > 0)
					{
						this.AccumulateNewFiles(diff, directory.AssociatedType);
						this.PropagateMonitorStatus();
					}
				}
			}
			
			// The loop below keeps the worker busy until cancellation is requested.
			if (this.IsContinuousMonitoring)
			{
				var watchers = new List<FileSystemWatcher>();
				foreach (MonitoredDirectory directory in this.Directories)
				{
					if (Directory.Exists(directory.Directory))
					{
						var watcher = new FileSystemWatcher(directory.Directory);
						watcher.BeginInit();
						watcher.IncludeSubdirectories = true;
						// DirectoryName reports a created VIDEO_TS folder.
						watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
						watcher.EnableRaisingEvents = true;
						watcher.Created +=
							(sender, args) => this.NewFileNoticed(args, directory.AssociatedType);
						watcher.EndInit();
						watchers.Add(watcher);
					}
				}

				while (!this.worker.CancellationPending)
				{
					Thread.Sleep(10);
				}

				// Under the lock PropagateMonitorStatus takes, so a watcher event still running
				// afterwards sees the cancellation and does not report on the completed worker.
				lock (this.newFiles)
				{
					watchers.ForEach(x => x.Dispose());
				}
			}
		}

		/// <summary>
		/// Appends without checking for duplicates. The worker and the watcher threads append, so
		/// the list is changed under its own lock.
		/// </summary>
		private void AccumulateNewFiles(
			IEnumerable<MediaFileStructure> files, MovieType type)
		{
			// Taken before the lock: the scan's files are lazy and ask the UI thread for the index,
			// which may itself be waiting for the lock.
			var suggestions = files.Select(file => new MediaFileSuggestion(file, type)).ToList();
			lock (this.newFiles)
			{
				this.newFiles.AddRange(suggestions);
			}
		}

		/// <summary>
		/// Runs on watcher threads. Path.GetExtension includes the leading dot, and the extension
		/// lookup ignores case, as the scan's does. Suggestions the index has taken in since are
		/// dropped, so they are not offered again.
		/// </summary>
		private void NewFileNoticed(FileSystemEventArgs args, MovieType fileType)
		{
			if (Directory.Exists(args.FullPath) && args.FullPath.ToLower().EndsWith("video_ts"))
			{
				AccumulateNewFiles(new[] { MediaFileStructure.FromVideoTsFolder(args.FullPath) }, fileType);
				this.PropagateMonitorStatus();
			}
			else if (this.ValidExtensions.Any(x => x.Equals(Path.GetExtension(args.FullPath), System.StringComparison.OrdinalIgnoreCase)))
			{
				// Read once: each call asks the UI thread for the whole index.
				var existing = this.ExistingFiles();
				if (!existing.Any(x => x.Contains(args.FullPath)))
				{
					lock (this.newFiles)
					{
						this.newFiles.RemoveAll(x => existing.Any(e => e.Contains(x.MainFile)));
					}

					AccumulateNewFiles(new[] { new MediaFileStructure(args.FullPath) }, fileType);
					this.PropagateMonitorStatus();
				}
			}
		}

		private void PropagateMonitorStatus()
		{
			// Only the state string matters; it names the property to raise. A cancelled run reports
			// nothing, as its worker may have completed.
			lock (this.newFiles)
			{
				if (!this.worker.CancellationPending)
				{
					this.worker.ReportProgress(0, "NewFiles");
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
