/*
 * Formats the first two bound ints as a season and episode code; an empty string comes back when
 * any value is not an int or every value is -1.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
    public class EpisodeDisplayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(x => !(x is int)))
                return String.Empty;

            if (values.Cast<int>().All(x => x == -1))
                return String.Empty;

            // Season 3 and episode 7 give S03E07; numbers above 99 print all their digits.
            return String.Format("S{0:00}E{1:00}", values[0], values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
