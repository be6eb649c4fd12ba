namespace MovieMan.Settings
{
   /// <summary>
   /// What activating a media file in the list does: open it for editing or play it.
   /// </summary>
   public enum ActivationAction
   {
      Edit,
      Play
   }
}
