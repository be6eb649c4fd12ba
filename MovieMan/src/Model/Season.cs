/*
 * Holds a season's banner paths and makes copies of a season whose list is produced by the
 * DeepClone list extension.
 */
using FenraNix.Mvvm;
using System.Collections.Generic;
using MovieMan.Extensions;

namespace MovieMan.Model
{
	public class Season : IDeepClonable<Season>
	{
		#region Properties

		public List<string> BannerPaths { get; set; }

		#endregion


		#region Constructor

		public Season()
		{ }

		#endregion


		#region IDeepClonable implementation

		public Season DeepClone()
		{
			// BannerPaths is the class's only state, so it is the only property the copy needs.
			return new Season
			{
				BannerPaths = this.BannerPaths.DeepClone()
			};
		}

		#endregion
	}
}
