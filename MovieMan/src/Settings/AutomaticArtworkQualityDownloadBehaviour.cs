namespace MovieMan.Settings
{
   /// <summary>
   /// Whether automatic artwork downloads may take a smaller size when the chosen one is missing.
   /// </summary>
   public enum AutomaticArtworkQualityDownloadBehaviour
   {
      FixedSizeOnly,
      FixedSizeAndBelowIfUnavailable
   }
}
