namespace MovieMan.Model.Playlists
{
    public abstract class MediaFilePlaylist
    {
        protected MediaFilePlaylist()
        {
        }

        /// <summary>
        /// Shared by every playlist; null until MediaFileIndex.SetRepositoryForAccess assigns it.
        /// </summary>
        public static MediaFileIndex MediaFileRepository { get; set; }

        public string Name { get; set; }

        public MainViewKind View { get; set; }
    }
}
