/*
 * Pairs a directory path with the MovieType given to media found under it; the empty constructor
 * leaves the path null.
 */
namespace MovieMan.Model.Monitoring
{
	public class MonitoredDirectory
	{
		private string directory;

		private MovieType associatedType;

		public MonitoredDirectory()
		{
		}

		public MonitoredDirectory(string dir, MovieType type)
		{
			this.Directory = dir;
			this.AssociatedType = type;
		}

		public string Directory
		{
			get => this.directory;
			set => this.directory = value;
		}

		public MovieType AssociatedType
		{
			get => this.associatedType;
			set => this.associatedType = value;
		}
	}
}
