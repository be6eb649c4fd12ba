namespace MovieMan.Model.Output
{
   /// <summary>
   /// What a transfer action does with each input file.
   /// </summary>
   public enum FileTransferManner
   {
      /// <summary>Copies the file to the path given by the template.</summary>
      Copy,

      /// <summary>Moves the file into the folder given by the template, keeping its name.</summary>
      Move,

      /// <summary>Gives the file the name of the template, in its own folder.</summary>
      Rename,

      /// <summary>Deletes the file.</summary>
      Delete
   }
}
