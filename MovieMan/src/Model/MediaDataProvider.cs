using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MovieMan.Model
{
   /// <summary>
   /// Lists what a smart playlist criterion can compare: the [MediaData] properties of MediaFile,
   /// with the properties of inner types joined by a dot, for example "Cast.Actors".
   /// </summary>
   public static class MediaDataProvider
   {
      public static IEnumerable<string> GetPropertyTargets()
      {
         return GetPropertyTargets(typeof(MediaFile), string.Empty);
      }

      private static IEnumerable<string> GetPropertyTargets(System.Type type, string prefix)
      {
         foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(x => x.Name))
         {
            var attribute = (MediaDataAttribute)property.GetCustomAttributes(typeof(MediaDataAttribute), true).FirstOrDefault();
            if (attribute == null)
            {
               continue;
            }

            var innerTargets = attribute.InnerType == null || attribute.InnerType == typeof(string)
               ? Enumerable.Empty<string>()
               : GetPropertyTargets(attribute.InnerType, prefix + property.Name + ".").ToList();
            if (innerTargets.Any())
            {
               foreach (var target in innerTargets)
               {
                  yield return target;
               }
            }
            else
            {
               yield return prefix + property.Name;
            }
         }
      }
   }
}
