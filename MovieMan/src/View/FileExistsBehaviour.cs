namespace MovieMan.View
{
   /// <summary>
   /// The user's answer when a target file exists already.
   /// </summary>
   public enum FileExistsBehaviour
   {
      Overwrite,
      Append,
      Skip
   }
}
