namespace MovieMan.Model.Output
{
   /// <summary>
   /// What a write-to-text-file action does when its target file exists before the run.
   /// </summary>
   public enum FileWriteManner
   {
      /// <summary>Asks the user whether to overwrite, append or skip.</summary>
      Prompt,

      /// <summary>Replaces the existing text.</summary>
      Overwrite,

      /// <summary>Adds the text at the end of the file.</summary>
      Append,

      /// <summary>Leaves the file as it is.</summary>
      Skip
   }
}
