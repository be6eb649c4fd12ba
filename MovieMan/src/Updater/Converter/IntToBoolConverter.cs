/*
 * Maps an int binding value to bool for one-way bindings: -1 gives false and every other value,
 * including 0, gives true; ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace MovieMan.Updater.Converter
{
  [ValueConversion(typeof(int),typeof(bool))]
  public class IntToBoolConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return ((int)value == -1)? false : true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
