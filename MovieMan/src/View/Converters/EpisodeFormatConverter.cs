/*
 * Builds a line such as "S02E10: Title" from season, episode and a third value; a null array,
 * fewer than three values or any null value instead returns a message listing every value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
    public class EpisodeFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length >= 3 && !values.Any(x => x == null))
            {
                return String.Format("S{0:00}E{1:00}: {2}", values[0], values[1], values[2]);
            }
            else
                return String.Format("Invalid combination of values: {0}",
                                    values != null ? new string (values.SelectMany(x => (x != null ? x.ToString() : "null")+" ").ToArray() ) : String.Empty);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
