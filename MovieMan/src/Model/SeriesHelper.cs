/*
 * Finds series through a single lazily created shared instance by raising SeriesRequested;
 * whichever handler is subscribed puts the answer in the event args.
 */
using System;

namespace MovieMan.Model
{
	public class SeriesHelper
	{
		static SeriesHelper helper;

		private SeriesHelper() { }

		public static SeriesHelper Instance
		{
			get { return helper ?? (helper = new SeriesHelper()); }
		}

		public Series GetSeries(MediaFile item)
		{
			int id;
			// A SeriesId that is null or not an integer gives null without raising the event.
			return int.TryParse(item.SeriesId, out id) ? GetSeries(id) : null;
		}

		public Series GetSeries(int seriesId)
		{
			// With no subscriber, nothing can fill Result, so callers get null.
			if (SeriesRequested == null)
				return null;

			var args = new SeriesRequestedEventArgs(seriesId);
			this.SeriesRequested(this, args);
			return args.Result;
		}

		public event EventHandler<SeriesRequestedEventArgs> SeriesRequested;
	}
}
