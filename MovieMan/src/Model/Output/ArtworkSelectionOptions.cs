namespace MovieMan.Model.Output
{
   /// <summary>
   /// Which of a media file's covers or fanarts an output script or action works on.
   /// </summary>
   public enum ArtworkSelectionOptions
   {
      /// <summary>No artwork.</summary>
      None,

      /// <summary>Every artwork of the media file.</summary>
      All,

      /// <summary>The first artwork in the media file's list.</summary>
      First,

      /// <summary>The artwork the user marked as favourite.</summary>
      Favourite,

      /// <summary>Artwork picked by the user; none is picked automatically.</summary>
      UserSelect
   }
}
