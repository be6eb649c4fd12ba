using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using log4net;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Downloads queued images one after another in the background. Each image is saved as
    /// folder/name plus the extension of its URL, and its callback then gets the local path.
    /// Callbacks and DownloadStatusChanged run on the context that started the processing (the UI
    /// thread in the program), so they may change bound collections.
    /// </summary>
    public class ImageDownloadQueue
    {
        /// <summary>
        /// The status once the queue is empty. MediaFileIndex and MainWindowViewModel compare
        /// against this text.
        /// </summary>
        private const string CompletedStatus = "Image download completed.";

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly ImageDownloadQueue queue = new ImageDownloadQueue();

        private readonly Queue<ImageJob> jobs = new Queue<ImageJob>();
        private readonly object sync = new object();
        private readonly BackgroundWorker worker;
        private string downloadStatus;
        private int downloadedCount;

        private ImageDownloadQueue()
        {
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += (sender, args) => DoWork();
            // A status text or a saved image's callback with its path is reported from the
            // background, so both reach the starting context.
            worker.ProgressChanged += (sender, args) =>
            {
                if (args.UserState is string)
                {
                    DownloadStatus = (string)args.UserState;
                }
                else
                {
                    var saved = (KeyValuePair<Action<string>, string>)args.UserState;
                    saved.Key(saved.Value);
                }
            };
            worker.RunWorkerCompleted += (sender, args) => OnQueueEmptied();
        }

        public event EventHandler DownloadStatusChanged;

        public static ImageDownloadQueue Queue
        {
            get { return queue; }
        }

        /// <summary>
        /// A text for the user: the image being downloaded, or "Image download completed." once
        /// the queue is empty. Null before anything was processed.
        /// </summary>
        public string DownloadStatus
        {
            get { return downloadStatus; }
            private set
            {
                downloadStatus = value;
                DownloadStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Queues an image. Nothing is downloaded until BeginQueueProcessing; while processing,
        /// added images are downloaded in the same run.
        /// </summary>
        /// <param name="url">The image's address.</param>
        /// <param name="folder">The folder to save in; it is created if missing.</param>
        /// <param name="fileName">The name without extension; characters not allowed in file names become '_'.</param>
        /// <param name="onSaved">Gets the local path once the image is saved; not called when the download fails.</param>
        public void AddImageToDownload(string url, string folder, string fileName, Action<string> onSaved)
        {
            lock (sync)
            {
                jobs.Enqueue(new ImageJob { Url = url, Folder = folder, FileName = fileName, OnSaved = onSaved });
            }
        }

        /// <summary>
        /// Starts downloading the queued images in the background, unless that already runs.
        /// </summary>
        public void BeginQueueProcessing()
        {
            lock (sync)
            {
                if (!worker.IsBusy)
                {
                    worker.RunWorkerAsync();
                }
            }
        }

        private void DoWork()
        {
            while (true)
            {
                ImageJob job;
                string status;
                lock (sync)
                {
                    if (jobs.Count == 0)
                    {
                        return;
                    }
                    job = jobs.Dequeue();
                    downloadedCount++;
                    status = string.Format("Downloading image {0} of {1}.", downloadedCount, downloadedCount + jobs.Count);
                }

                worker.ReportProgress(0, status);

                if (string.IsNullOrEmpty(job.Url))
                {
                    Logger.WarnFormat("Skipped an image without URL for {0}.", job.FileName);
                    continue;
                }

                try
                {
                    string path = GetFreePath(job);
                    using (var client = new WebClient())
                    {
                        client.DownloadFile(job.Url, path);
                    }
                    if (job.OnSaved != null)
                    {
                        worker.ReportProgress(0, new KeyValuePair<Action<string>, string>(job.OnSaved, path));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Image download error for " + job.Url, ex);
                }
            }
        }

        /// <summary>
        /// Images added between the last look at the queue and the end of the run start a new
        /// run; otherwise the queue reports itself completed.
        /// </summary>
        private void OnQueueEmptied()
        {
            lock (sync)
            {
                if (jobs.Count > 0)
                {
                    worker.RunWorkerAsync();
                    return;
                }
                downloadedCount = 0;
            }
            DownloadStatus = CompletedStatus;
        }

        /// <summary>
        /// Builds folder/name.ext and, since one movie's covers share a name, appends " (2)",
        /// " (3)" ... while that file exists.
        /// </summary>
        private static string GetFreePath(ImageJob job)
        {
            Directory.CreateDirectory(job.Folder);
            string name = job.FileName;
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(invalid, '_');
            }
            string extension = Path.GetExtension(new Uri(job.Url).AbsolutePath);

            string path = Path.Combine(job.Folder, name + extension);
            for (int i = 2; File.Exists(path); i++)
            {
                path = Path.Combine(job.Folder, string.Format("{0} ({1}){2}", name, i, extension));
            }
            return path;
        }

        private class ImageJob
        {
            public string Url { get; set; }
            public string Folder { get; set; }
            public string FileName { get; set; }
            public Action<string> OnSaved { get; set; }
        }
    }
}
