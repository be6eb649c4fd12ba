using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using MovieMan.Model;

namespace MovieMan.View.Converters
{
   /// <summary>
   /// Shows a smart playlist criterion's value as text and turns the edited text back into the type
   /// its back comparison compares with: a number, a DateTime, a TimeSpan (InTheLast and the
   /// TimeSpan comparisons), a value of the property's type (Equals) or else the text itself.
   /// The inputs are the value, the back comparison and the compared property type, in that order.
   /// </summary>
   /// <remarks>
   /// ConvertBack gets no inputs, so the last comparison and type seen by Convert are kept; every
   /// binding therefore needs its own instance (declared inline in the binding, not shared).
   /// </remarks>
   public class CriterionValueConverter : IMultiValueConverter
   {
      /// <summary>
      /// Date format shown and read first (day, month, year, as DateTimeValidationRule expects).
      /// </summary>
      private const string DateFormat = "dd.MM.yyyy";

      private ComparsionMethod comparsion;
      private Type comparedType;

      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         if (values.Length >= 3)
         {
            comparsion = values[1] is ComparsionMethod ? (ComparsionMethod)values[1] : 0;
            comparedType = values[2] as Type;
         }

         if (values.Length == 0 || values[0] == null)
            return string.Empty;
         if (values[0] is DateTime)
            return ((DateTime)values[0]).ToString(DateFormat, culture);

         IFormattable formattable = values[0] as IFormattable;
         return formattable == null ? values[0].ToString() : formattable.ToString(null, culture);
      }

      /// <summary>
      /// An empty text gives no value (null), which imposes no condition; a text that does not
      /// parse throws, which the binding shows as a validation error.
      /// </summary>
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         string text = ((value as string) ?? string.Empty).Trim();
         object result;

         // True and False ignore the value but need one, since a null value imposes no condition.
         if ((comparsion & (ComparsionMethods.StringComparsion | ComparsionMethods.BooleanComparsion)) != 0 || comparsion == 0)
            result = value as string ?? string.Empty;
         else if (text.Length == 0)
            result = null;
         else if ((comparsion & ComparsionMethods.NumberComparsion) != 0)
            result = double.Parse(text, culture);
         else if (comparsion == ComparsionMethod.InTheLast || (comparsion & ComparsionMethods.TimeSpanComparsion) != 0)
            result = TimeSpan.Parse(text, culture);
         else if ((comparsion & ComparsionMethods.DateTimeComparsion) != 0)
            result = ParseDate(text, culture);
         else if (comparsion == ComparsionMethod.Equals && comparedType != null && comparedType != typeof(string))
            result = TypeDescriptor.GetConverter(comparedType).ConvertFromString(null, culture, text);
         else
            result = text;

         // Only the value is written back; the comparison and the type are read-only inputs.
         object[] results = new object[targetTypes.Length];
         results[0] = result;
         for (int i = 1; i < results.Length; i++)
            results[i] = Binding.DoNothing;
         return results;
      }

      private static DateTime ParseDate(string text, CultureInfo culture)
      {
         DateTime date;
         if (DateTime.TryParseExact(text, new[] { DateFormat, "dd-MM-yyyy", "dd/MM/yyyy" }, culture, DateTimeStyles.AllowWhiteSpaces, out date))
            return date;
         return DateTime.Parse(text, culture);
      }
   }
}
