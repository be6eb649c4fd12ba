namespace MovieMan.Model.Playlists
{
   /// <summary>
   /// Playlists the program creates when first needed and the user fills and keeps like his own.
   /// </summary>
   public static class SemiHardcodedPlaylists
   {
      static SemiHardcodedPlaylists()
      {
         Imported = new FixedElementsPlaylist { Name = "Imported" };
      }

      /// <summary>
      /// Collects imported files; MediaFileIndex.ImportFiles finds it in the index by its name.
      /// </summary>
      public static FixedElementsPlaylist Imported { get; private set; }
   }
}
