/*
 * Turns a SearchStep binding value into its underlying integer by casting, for one-way WPF
 * bindings; converting back is not supported and throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using MovieMan.Updater.WebSearch;

namespace MovieMan.Updater.Converter
{
  [ValueConversion(typeof(SearchStep),typeof(int))]
  public class EnumToIntConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return (int)((SearchStep)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
