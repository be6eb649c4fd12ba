/*
 * Describes one image download: where to fetch it (Url), where to store it (Folder and FileName),
 * and a callback. AddToQueue hands these to the shared ImageDownloadQueue.Queue.
 */
using System;

namespace MovieMan.Model.Updater
{
    public class ImageUriJob
    {
        #region Fields

        /// <summary>
        /// Forwarded to the download queue along with the location; the string it receives is
        /// decided by the queue.
        /// </summary>
        private Action<string> action;

        private string fileName;

        private string folder;

        private JobKind jobKind;

        private string url;

        #endregion Fields

        #region Constructors

        public ImageUriJob()
        {
        }

        #endregion Constructors

        #region Properties

        public Action<string> Action
        {
            get { return action; }
            set { action = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public JobKind JobKind
        {
            get { return jobKind; }
            set { jobKind = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads the properties when called, so set Url, Folder, FileName and Action first; later
        /// changes to this object do not reach the queued request.
        /// </summary>
        public void AddToQueue()
        {
            ImageDownloadQueue.Queue.AddImageToDownload(
                Url,
                Folder,
                FileName,
                Action
                );
        }

        #endregion Methods
    }
}
