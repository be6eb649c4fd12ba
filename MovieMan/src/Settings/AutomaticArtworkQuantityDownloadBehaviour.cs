namespace MovieMan.Settings
{
   /// <summary>
   /// How many images of each kind an automatic artwork download takes.
   /// </summary>
   public enum AutomaticArtworkQuantityDownloadBehaviour
   {
      First,
      Two,
      OneRandom,
      All
   }
}
