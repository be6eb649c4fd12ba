namespace MovieMan.Model
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// One media item as a main file plus the files that belong to it.
	/// </summary>
	public class MediaFileStructure
	{
		private List<string> additionalFiles;

		private string mainFile;

		public MediaFileStructure()
		{
			this.AdditionalFiles = new List<string>();
		}

		public MediaFileStructure(string mainFile)
			: this()
		{
			this.MainFile = mainFile;
		}

		public List<string> AdditionalFiles
		{
			get => this.additionalFiles;
			set => this.additionalFiles = value;
		}

		public string MainFile
		{
			get => this.mainFile;
			set => this.mainFile = value;
		}

		/// <summary>
		/// MainFile is null when no VIDEO_TS.IFO is present. The VOB pattern is unanchored and
		/// case-insensitive, so it matches anywhere in the full path. A missing folder throws from
		/// GetFiles.
		/// </summary>
		public static MediaFileStructure FromVideoTsFolder(string folder)
		{
			var files = Directory.GetFiles(folder);
			var mainFile = files.FirstOrDefault(x => x.ToLower().EndsWith("video_ts.ifo"));
			var additionalFiles = files.Where(x => Regex.IsMatch(x, "VTS_[0-9][0-9]_[0-9].VOB", RegexOptions.IgnoreCase));
			return new MediaFileStructure(mainFile) { AdditionalFiles = additionalFiles.ToList() };
		}

		public static MediaFileStructure FromMediaFile(MediaFile file)
		{
			return new MediaFileStructure(file.File) { AdditionalFiles = file.AdditionalFiles };
		}

		/// <summary>
		/// Both operators go through object.Equals, which handles nulls and then calls
		/// Equals(object), which compares the main and additional files.
		/// </summary>
		public static bool operator ==(MediaFileStructure left, MediaFileStructure right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(MediaFileStructure left, MediaFileStructure right)
		{
			return !object.Equals(left, right);
		}

		/// <summary>
		/// Exact, case-sensitive string comparison against the main file and each additional file.
		/// </summary>
		public bool Contains(string path)
		{
			return this.MainFile == path || this.AdditionalFiles.Contains(path);
		}

		public MediaFile ToMediaFile(MovieType type)
		{
			return new MediaFile(this.MainFile) { AdditionalFiles = this.AdditionalFiles, Type = type };
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as MediaFileStructure);
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <returns>
		/// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
		/// </returns>
		/// <param name="other">An object to compare with this object.</param>
		public bool Equals(MediaFileStructure other)
		{
			if (object.ReferenceEquals(null, other))
			{
				return false;
			}

			if (object.ReferenceEquals(this, other))
			{
				return true;
			}

			// AdditionalFiles is compared item by item, so separate lists with the same files are
			// equal.
			return object.Equals(other.MainFile, this.MainFile)
				&& (object.Equals(other.AdditionalFiles, this.AdditionalFiles)
					|| (other.AdditionalFiles != null && this.AdditionalFiles != null
						&& other.AdditionalFiles.SequenceEqual(this.AdditionalFiles)));
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// A null member hashes as 0. The list contributes its files' hashes, in line with
				// the typed Equals.
				return ((this.MainFile != null ? this.MainFile.GetHashCode() : 0) * 397)
					^ (this.AdditionalFiles != null ? this.AdditionalFiles.Aggregate(0, (h, x) => (h * 31) ^ (x != null ? x.GetHashCode() : 0)) : 0);
			}
		}
	}
}
