/*
 * Captures up to nine frames of a media file by running the configured VLC executable once per
 * capture point on a BackgroundWorker, then renames each capture and raises ScreenshotsArrived
 * with the paths. Enqueue chains files: each completion raises the event for currentFile and posts
 * NextItem to start the next queued file.
 */
namespace MovieMan.Model.Interop.Vlc
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Text;
	using MovieMan.Settings;

	using Microsoft.Win32;

	public class ScreenshotReciever
	{
		private readonly BackgroundWorker worker;

		/// <summary>
		/// Waiting files; the head is removed only once the worker has accepted it.
		/// </summary>
		private readonly Queue<MediaFile> asyncQueue = new Queue<MediaFile>();

		private MediaFile currentFile;

		public ScreenshotReciever()
		{
			this.worker = new BackgroundWorker();
			this.worker.DoWork += (s, a) => this.GetScreenshotsWork(a);
			this.worker.RunWorkerCompleted += this.OnWorkerOnRunWorkerCompleted;
		}

		public event EventHandler<ScreenshotEventArgs> ScreenshotsArrived;
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public string Error
		{
			get
			{
				return error;
			}
			set
			{
				error = value;
				Logger.Error(value);
			}
		}

		#region Publics
		/// <summary>
		/// Returns true at once when the configured path exists; otherwise reads the default value
		/// of the VLC key under HKLM, trying Wow6432Node second, and saves a found path to the
		/// settings.
		/// </summary>
		public bool DetectVlc()
		{
			var vlcPath = ProgramSettings.Current.VlcPath;
			if (!File.Exists(vlcPath))
			{
				RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\VideoLAN\\VLC")
					?? Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\VideoLAN\\VLC");
				string path = key == null ? string.Empty : (string)key.GetValue(null, string.Empty);
				key?.Dispose();
				if (string.IsNullOrEmpty(path))
				{
					return false;
				}

				ProgramSettings.Current.VlcPath = path;
			}

			return true;
		}

		public bool GetScreenshotsAsync(MediaFile file)
		{
			if (!this.worker.IsBusy)
			{
				currentFile = file;
				this.worker.RunWorkerAsync(file);
				return true;
			}

			return false;
		}

		public void Enqueue(MediaFile candidate)
		{
			this.asyncQueue.Enqueue(candidate);
			// Only the first item starts the chain; later ones wait for the completion handler to
			// call NextItem.
			if (this.asyncQueue.Count == 1)
			{
				this.NextItem();
			}
		}

		public static void ClearTemporaryDirectory()
		{
			foreach (string file in Directory.GetFiles(ReadonlyData.Data.TemporaryScreenshotsLocation))
			{
				try
				{
					File.Delete(file);
				}
				catch (Exception)
				{
					/*nvm*/
				}
			}
		}
		#endregion

		protected virtual void OnScreenshotsArrived(ScreenshotEventArgs e)
		{
			EventHandler<ScreenshotEventArgs> handler = ScreenshotsArrived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#region Privates

		private void NextItem()
		{
			if (this.asyncQueue.Count != 0)
			{
				MediaFile nextItem = this.asyncQueue.Peek();

				// A busy worker leaves the file at the head for the next completion.
				if (this.GetScreenshotsAsync(nextItem))
				{
					this.asyncQueue.Dequeue();
				}
			}
		}


		private void OnWorkerOnRunWorkerCompleted(object s, RunWorkerCompletedEventArgs a)
		{
			this.OnScreenshotsArrived(new ScreenshotEventArgs(currentFile, (IEnumerable<string>)a.Result));
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
				System.Windows.Threading.DispatcherPriority.Normal,
				new System.Threading.ThreadStart(this.NextItem));
		}

		private void GetScreenshotsWork(DoWorkEventArgs args)
		{
			MediaFile file = (MediaFile)args.Argument;
			// First six characters of FileName plus an underscore, e.g. "Matrix Reloaded" gives
			// "Matrix_"; shorter names are used whole.
			string prefix = file.FileName.Length > 6 ? file.FileName.Remove(6) + "_" : file.FileName + "_";
			List<string> resultFiles = new List<string>();

			for (int i = 1; i < 10; i++)
			{
				StringBuilder arguments = new StringBuilder(" \"");
				arguments.Append(file.File);
				arguments.Append("\"");
				arguments.Append(" --vout=dummy --video-filter=scene --scene-format=jpeg --volume=0 --scene-prefix=\"");
				arguments.Append(prefix);
				arguments.Append("\" --no-scene-replace --scene-path=\"");
				arguments.Append(ReadonlyData.Data.TemporaryScreenshotsLocation);
				arguments.Append("\" --no-qt-autosave-volume --qt-start-minimized --no-qt-notification");
				// i tenths of the duration: a 3600-second file with i = 3 starts at 1080. If that
				// truncates to 0, as for a zero duration, the start falls back to 180 + 30i, e.g.
				// 210 for i = 1.
				int startTime = (int)(file.Duration.TotalSeconds * 0.1 * i);
				if (startTime == 0)
				{
					startTime = 180 + (i * 30);
				}

				int endTime = startTime + 1;
				// Integer division then minus one: a FrameRate of 25000 gives 12 - 1 = 11.
				int ratio = (int)(file.FrameRate / 2000) - 1;
				arguments.Append(" --scene-ratio=");
				arguments.Append(ratio);
				arguments.Append(" --start-time=");
				arguments.Append(startTime);
				arguments.Append(" --stop-time=");
				arguments.Append(endTime);
				arguments.Append(" vlc://quit");

				Process vlc = new Process();
				vlc.StartInfo = new ProcessStartInfo(ProgramSettings.Current.VlcPath, arguments.ToString());
				try
				{
					vlc.Start();
					vlc.WaitForExit();
					// Takes the first temporary file carrying the prefix, skipping one that ends
					// in 00001.jpeg.
					var screenshot = Directory.GetFiles(ReadonlyData.Data.TemporaryScreenshotsLocation).Where(x => Path.GetFileName(x).StartsWith(prefix) && !x.EndsWith("00001.jpeg")).FirstOrDefault();
					if (!string.IsNullOrEmpty(screenshot))
					{
						int fileAppendix = 0;
						string newPath = string.Empty;
						do
						{
							fileAppendix++;
							newPath = Path.ChangeExtension(
								Path.Combine(
										Path.GetDirectoryName(screenshot),
										string.Format("suggestion_{0}_{1}", prefix, fileAppendix)),
								Path.GetExtension(screenshot));
							newPath = MovieMan.Extensions.FileSystemHelper.Helper.ValidatePath(newPath);
						} while (File.Exists(newPath));

						// The new name starts with "suggestion_", so the next pass's prefix search
						// no longer matches this file.
						File.Move(screenshot, newPath);
						resultFiles.Add(newPath);
					}
				}
				catch (Exception e)
				{
					// A failed launch or move is logged through Error, and the loop moves on to
					// the next capture point.
					this.Error = e.Message;
				}
				finally
				{
					vlc.Dispose();
				}
			}

			// Null rather than an empty list when nothing was captured.
			args.Result = resultFiles.Count == 0 ? null : resultFiles;
		}

		#endregion

		private string error;
	}
}
