/*
 * Maps true to the combo box entry "All" and false to "One"; converting back, any string other
 * than "All" becomes false.
 */
using System;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
    [ValueConversion(typeof(bool),typeof(string))]
    public class BooleanToComboBoxItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool) value ? "All" : "One";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (string) value == "All";
        }
    }
}
