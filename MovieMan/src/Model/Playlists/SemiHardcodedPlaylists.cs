namespace MovieMan.Model.Playlists
{
   /// <summary>
   /// Playlists the program creates when first needed and the user fills and keeps like his own.
   /// </summary>
   public static class SemiHardcodedPlaylists
   {
      /// <summary>
      /// A new playlist for an index's imported files on each call; MediaFileIndex.ImportFiles
      /// finds it in the index by its name.
      /// </summary>
      public static FixedElementsPlaylist Imported { get { return new FixedElementsPlaylist { Name = "Imported" }; } }
   }
}
