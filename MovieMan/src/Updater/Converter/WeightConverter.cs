/*
 * Shows a double as text and reads text back as a double for two-way bindings.
 */
using System;
using System.Windows.Data;

namespace MovieMan.Updater.Converter
{
  [ValueConversion(typeof(double),typeof(string))]
  public class WeightConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double weight = 0;
      // Unparsable text leaves weight at 0, so for example "abc" converts back to 0.0 instead of
      // failing the binding.
      double.TryParse(value.ToString(), out weight);
      return weight;
    }
  }
}
