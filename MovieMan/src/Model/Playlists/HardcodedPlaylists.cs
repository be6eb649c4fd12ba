/*
 * Builds five fixed playlists, each pairing a display name with a filter from
 * SmartPlaylist.Filters; private setters leave the static constructor as the only place that
 * assigns them.
 */
namespace MovieMan.Model.Playlists {
	public static class HardcodedPlaylists {
		public static AutoElementsPlaylist Everything { get; private set; }
		public static AutoElementsPlaylist Movies { get; private set; }
		public static AutoElementsPlaylist Series { get; private set; }
		public static AutoElementsPlaylist Clips { get; private set; }
		public static AutoElementsPlaylist Undefined { get; private set; }

		/// <summary>
		/// Runs once, before the first access to any of these properties, so every property is
		/// already set when read.
		/// </summary>
		static HardcodedPlaylists() {
			Everything = new AutoElementsPlaylist() {
				Name = "All Media",
				Filter = SmartPlaylist.Filters.Empty,
			};

			Movies = new AutoElementsPlaylist() {
				Name = "Movies",
				Filter = SmartPlaylist.Filters.Movies,
			};

			// Only Series sets View; the other four keep whatever default View has.
			Series = new AutoElementsPlaylist() {
				Name = "Series",
				Filter = SmartPlaylist.Filters.Series,
				View = MainViewKind.Series,
			};

			Clips = new AutoElementsPlaylist() {
				Name = "Clips",
				Filter = SmartPlaylist.Filters.Clips,
			};

			Undefined = new AutoElementsPlaylist() {
				Name = "Undefined",
				Filter = SmartPlaylist.Filters.UnspecifiedType,
			};
		}
	}}
