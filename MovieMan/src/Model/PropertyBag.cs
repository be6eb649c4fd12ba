using System.Reflection;

namespace MovieMan.Model
{
   /// <summary>
   /// One entry of MultiMediaFileRepresentation's map: its value property, the matching Change
   /// flag and the MediaFile property it writes. For the Cast* entries the target belongs to
   /// MovieCast, so it is read and written through the file's Cast.
   /// </summary>
   public class PropertyBag
   {
      public PropertyBag(PropertyInfo property, PropertyInfo changeProperty, PropertyInfo mediaFileProperty)
      {
         Property = property;
         ChangeProperty = changeProperty;
         MediaFileProperty = mediaFileProperty;
      }

      public PropertyInfo Property { get; private set; }

      public PropertyInfo ChangeProperty { get; private set; }

      public PropertyInfo MediaFileProperty { get; private set; }

      public object GetMediaFileValue(MediaFile file)
      {
         return MediaFileProperty.GetValue(Target(file), null);
      }

      public void SetMediaFileValue(MediaFile file, object value)
      {
         MediaFileProperty.SetValue(Target(file), value, null);
      }

      private object Target(MediaFile file)
      {
         return MediaFileProperty.DeclaringType == typeof(MovieCast) ? (object)file.Cast : file;
      }
   }
}
