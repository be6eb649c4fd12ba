using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
   /// <summary>
   /// Shows a list of strings as one text, joined by <see cref="Separator"/>, and splits an edited
   /// text back into the list type of the bound property (string[], List or ObservableCollection).
   /// With "." it turns a criterion's property path into "Cast.Actors" and back.
   /// </summary>
   [ValueConversion(typeof(IEnumerable), typeof(string))]
   public class StringListConverter : IValueConverter
   {
      public StringListConverter()
      {
         Separator = ", ";
      }

      /// <summary>
      /// Text put between the items; on the way back the text is split at its trimmed form and the
      /// parts are trimmed, so ", " also reads "a,b".
      /// </summary>
      public string Separator { get; set; }

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         IEnumerable items = value as IEnumerable;
         return items == null ? string.Empty : string.Join(Separator, items.Cast<object>());
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         string splitAt = Separator.Trim().Length == 0 ? Separator : Separator.Trim();
         // Empty parts are dropped, so an empty text gives an empty list.
         List<string> items = ((value as string) ?? string.Empty)
            .Split(new[] { splitAt }, StringSplitOptions.None)
            .Select(x => x.Trim())
            .Where(x => x.Length > 0)
            .ToList();

         if (targetType == typeof(string[]))
            return items.ToArray();
         if (targetType == typeof(ObservableCollection<string>))
            return new ObservableCollection<string>(items);
         return items;
      }
   }
}
