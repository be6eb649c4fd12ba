/*
 * Holds the URLs of one web image in several sizes along with cover flags. It can download the
 * thumbnail into the cache directory and announce the local path through PropertyChanged when
 * done.
 */
using log4net;
using MovieMan.Settings;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;

namespace MovieMan.Model.Updater
{
	public class WebImage : INotifyPropertyChanged
	{
		#region Fields
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region Events
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Constructors
		public WebImage()
		{
		
		}
		#endregion

		#region Properties
		public Boolean? IsCover { get; set; }
		public Boolean IsSelectedCover { get; set; }
		public String ThumbUrl { get; set; }
		public String SmallUrl { get; set; }
		public String MidUrl { get; set; }
		public String OriginalUrl { get; set; }

		public String CachedThumbAddress { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Letölti az URL-ből a képet és lementi egy temp könyvtárba.
		/// </summary>
		public void CacheThumb()
		{
			// Does nothing when ThumbUrl is null or empty.
			if (!String.IsNullOrEmpty(ThumbUrl))
			{
				string imgExtension = Path.GetExtension(ThumbUrl);
				// The file name is a random name with its dot removed plus the URL's extension, so
				// the cached file keeps the source's extension.
				string destPath = Path.Combine(ReadonlyData.Data.CacheDirectory, Path.GetRandomFileName().Replace(".", String.Empty) + imgExtension);
				try
				{
					// Request and download image to desired path
					WebRequest request = WebRequest.Create(ThumbUrl);
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					using (Stream stream = response.GetResponseStream())
					using (var image = Image.FromStream(stream))
					{
						// The response is decoded as an image before saving, so a download that is
						// not a readable image fails here.
						image.Save(destPath);
					}
					// The path is set and announced only after a successful save. On any failure
					// the error is logged, CachedThumbAddress keeps its old value and no event is
					// raised.
					CachedThumbAddress = destPath;
					OnPropertyChanged("CachedThumbAddress");
				}
				catch (Exception e)
				{
					Logger.Error("Thumb caching error:", e);
				}
			}
		}

		protected virtual void OnPropertyChanged(String propertyName)
		{
			if (null != PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
