namespace MovieMan.Model
{
   /// <summary>
   /// How a column marked with MediaColumnAttribute shows its value.
   /// </summary>
   public enum ColumnType
   {
      Text,
      Number,
      Date,
      Duration
   }
}
