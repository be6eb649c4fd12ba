namespace MovieMan.Model.Playlists
{
    public abstract class MediaFilePlaylist
    {
        protected MediaFilePlaylist()
        {
        }

        /// <summary>
        /// Shared by every playlist; null until a subclass assigns it.
        /// </summary>
        public static MediaFileIndex MediaFileRepository { get; protected set; }

        public string Name { get; set; }

        public MainViewKind View { get; set; }
    }
}
