namespace MovieMan.Model.Playlists.SmartPlaylist
{
   /// <summary>
   /// The filters of the hard-coded playlists. Each read returns a new tree, so a playlist that
   /// edits its filter does not change another's.
   /// </summary>
   public static class Filters
   {
      /// <summary>
      /// No condition: every file.
      /// </summary>
      public static FilterContainer Empty
      {
         get { return new FilterContainer(true); }
      }

      public static FilterContainer Movies
      {
         get { return OfType(MovieType.Cinema); }
      }

      public static FilterContainer Series
      {
         get { return OfType(MovieType.Series); }
      }

      public static FilterContainer Clips
      {
         get { return OfType(MovieType.Clip); }
      }

      public static FilterContainer UnspecifiedType
      {
         get { return OfType(MovieType.Unspecified); }
      }

      private static FilterContainer OfType(MovieType type)
      {
         var filter = new FilterContainer(true);
         filter.Criteria.Add(new SingleCriterionFilter("Type", ComparsionMethod.Equals, type, true));
         return filter;
      }
   }
}
