namespace MovieMan.Extensions
{
   public static class Misc
   {
      /// <summary>
      /// Whether value lies between min and max, both included.
      /// </summary>
      public static bool InRange(int value, int min, int max)
      {
         return value >= min && value <= max;
      }

      /// <summary>
      /// Whether value lies within ten pixels of target.
      /// </summary>
      public static bool InRangeTenPx(int value, int target)
      {
         return InRange(value, target - 10, target + 10);
      }
   }
}
