namespace MovieMan.Model
{
   /// <summary>
   /// The kind of a media item.
   /// </summary>
   public enum MovieType
   {
      Unspecified,
      Cinema,
      Series,
      Clip
   }
}
