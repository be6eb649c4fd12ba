/*
 * Answers, as a bool for one-way bindings, whether a List<InformativeUiElement> contains the
 * element chosen by the integer ConverterParameter; ConvertBack throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using MovieMan.Updater.WebSearch;

namespace MovieMan.Updater.Converter
{
  [ValueConversion(typeof(List<InformativeUiElement>),typeof(bool))]
  public class UiElementsConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The parameter must be a boxed int, so a plain ConverterParameter string such as "1" makes
      // this cast throw. Mapping: 1 is KeyWordTextBox, 2 to 4 are the first to third result combo
      // boxes, and any other number gives false.
      switch((int)parameter)
      {
        case 1:
          return ((List<InformativeUiElement>)value).Contains(InformativeUiElement.KeyWordTextBox);
        case 2:
          return ((List<InformativeUiElement>)value).Contains(InformativeUiElement.ResultFirstComboBox);
        case 3:
          return ((List<InformativeUiElement>)value).Contains(InformativeUiElement.ResultSecondComboBox);
        case 4:
          return ((List<InformativeUiElement>)value).Contains(InformativeUiElement.ResultThirdComboBox);
        default:
          return false;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
