using System.Collections.Generic;

namespace MovieMan.Extensions
{
   public static class ListExtensions
   {
      /// <summary>
      /// A new list with the same items; strings are immutable, so this is a deep copy for them.
      /// A null list gives null.
      /// </summary>
      public static List<T> DeepClone<T>(this List<T> list)
      {
         return list == null ? null : new List<T>(list);
      }
   }
}
