namespace MovieMan.Settings
{
   /// <summary>
   /// The sizes a web image comes in, from small to large.
   /// </summary>
   public enum ImageSize
   {
      Thumb,
      Small,
      Mid,
      Original
   }
}
