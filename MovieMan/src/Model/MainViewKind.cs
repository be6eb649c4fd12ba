namespace MovieMan.Model
{
   /// <summary>
   /// How a playlist shows its items.
   /// </summary>
   public enum MainViewKind
   {
      Tile,
      List,
      Series
   }
}
