/*
 * Holds a file found on disk together with the MovieType it should get, and builds a MediaFile
 * from it on demand. Exists checks only the main file.
 */
namespace MovieMan.Model.Monitoring
{
	public class MediaFileSuggestion
	{
		private string mainFile;

		private System.Collections.Generic.List<string> additionalFiles;

		private MovieType type;

		public MediaFileSuggestion()
		{
			this.AdditionalFiles = new System.Collections.Generic.List<string>();
		}

		public MediaFileSuggestion(MediaFileStructure file, MovieType type)
			: this()
		{
			this.MainFile = file.MainFile;
			// The list is shared, not copied, so changes to it also show in the structure and in
			// any MediaFile created later.
			this.AdditionalFiles = file.AdditionalFiles;
			this.Type = type;
		}

		public string MainFile
		{
			get => this.mainFile;
			set => this.mainFile = value;
		}

		public System.Collections.Generic.List<string> AdditionalFiles
		{
			get => this.additionalFiles;
			set => this.additionalFiles = value;
		}

		public MovieType Type
		{
			get => this.type;
			set => this.type = value;
		}

		public bool Exists
		{
			get
			{
				return System.IO.File.Exists(this.MainFile);
			}
		}

		public MediaFile CreateMediaFile()
		{
			return new MediaFile(this.MainFile) { Type = this.Type, AdditionalFiles = this.AdditionalFiles };
		}
	}
}
