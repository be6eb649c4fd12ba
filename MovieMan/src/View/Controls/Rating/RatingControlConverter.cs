/*
 * Turns a rendered width into a rating value for a multi-binding whose values arrive as width,
 * maximum width and maximum value; fewer than three values or any non-double among them yields
 * null.
 */
using System;
using System.Windows.Data;

namespace MovieMan.View.Controls.Rating
{
   public class RatingControlConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         if (values.Length >= 3 && (values[0] is double && values[1] is double && values[2] is double))
         {
            double width = (double) values[0];
            double maxWidth = (double) values[1];
            double maxValue = (double) values[2];

            // The width's share of the maximum width scales the maximum value: width 60 of 120
            // with a maximum of 5 gives 2.5.
            return (width/maxWidth)*maxValue;
         }
         else
            return null;
      }

      public object[] ConvertBack(object value,Type[] targetTypes,object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
