namespace MovieMan.Model
{
   /// <summary>
   /// Languages of video and audio streams; MediaLanguageHelper gives their codes.
   /// </summary>
   public enum MediaLanguage
   {
      Unknown,
      German,
      English,
      French
   }
}
