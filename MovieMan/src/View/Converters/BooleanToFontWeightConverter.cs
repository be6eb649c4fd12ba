/*
 * Renders true as bold and false as normal weight; converting back always throws, so this suits
 * only one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
    [ValueConversion(typeof(bool),typeof(FontWeight))]
    public class BooleanToFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return (bool) value ? FontWeights.Bold : FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException("Not supported");
        }
    }
}
