namespace MovieMan.Settings
{
   /// <summary>
   /// Where a substitute image is shown.
   /// </summary>
   public enum DefaultImageKind
   {
      Detail
   }
}
