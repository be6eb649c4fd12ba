/*
 * Picks a display color for a SearchStep in one-way bindings, with steps that share a color
 * grouped in one switch; ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using MovieMan.Updater.WebSearch;
using System.Windows.Media;

namespace MovieMan.Updater.Converter
{
  [ValueConversion(typeof(SearchStep),typeof(Color))]
  public class StatusToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Example: ResultChoose falls through to the EnterKeyWord group and yields Orange, while
      // FirstSearch yields LightGray.
      switch ((SearchStep)value)
      {
        case SearchStep.Initialized:
          return Colors.Pink;
        case SearchStep.EnterKeyWord:
        case SearchStep.ResultChoose:
          return Colors.Orange;
        case SearchStep.GenerateKeyWord:
        case SearchStep.FirstSearch:
        case SearchStep.InformationDownload:
          return Colors.LightGray;
        case SearchStep.Completed:
          return Colors.Green;
        default:
          // A value outside the listed cases, such as an undefined integer cast to the enum,
          // throws rather than getting a fallback color.
          throw new ArgumentException("Invalid Searchstep");
      }   
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
