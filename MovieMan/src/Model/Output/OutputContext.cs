namespace MovieMan.Model.Output
{
   /// <summary>
   /// The kind of input an output action works on; it selects the built-in variables that are
   /// replaced in the action's templates.
   /// </summary>
   public enum OutputContext
   {
      /// <summary>No built-in variables, e.g. for a container, whose children have their own.</summary>
      NoContext,

      /// <summary>Both the media file and the artwork variables.</summary>
      All,

      /// <summary>The input is a list of artwork file paths.</summary>
      ArtworkList,

      /// <summary>The input is a list of media files.</summary>
      MediaFileList
   }
}
