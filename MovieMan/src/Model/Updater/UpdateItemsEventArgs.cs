using System;
using System.Collections.Generic;

namespace MovieMan.Model.Updater
{
	/// <summary>
	/// Eventargs for signalling that new or updated mediafiles were added
	/// </summary>
	public class UpdateItemsEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UpdateItemsEventArgs"/> class.
		/// </summary>
		public UpdateItemsEventArgs()
		{
		}

		/// <summary>
		/// Gets or sets  the list of new items
		/// </summary>
		public List<UpdateItem> NewItems { get; set; }

		/// <summary>
		/// Gets or sets the list of changed items
		/// </summary>
		public List<UpdateItem> ChangedItems { get; set; }

		/// <summary>
		/// Gets or sets the list of required series
		/// </summary>
		public List<Series> RequiredSeries { get; set; }
	}
}
