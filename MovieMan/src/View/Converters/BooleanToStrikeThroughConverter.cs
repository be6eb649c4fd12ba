/*
 * Turns a bool into text decorations: false strikes the text through, while true gets a baseline
 * decoration drawn with a transparent zero-width pen, so nothing visible appears. Converting back
 * always throws, so bindings must be one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MovieMan.View.Converters
{
    [ValueConversion(typeof(bool),typeof(TextDecoration))]
    public class BooleanToStrikeThroughConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each call builds a new collection with font-recommended offset and thickness units;
            // the strikethrough passes a null pen, which lets the line take the text's own color.
            return !(bool) value
                    ? new TextDecorationCollection(new[]
                    {
                        new TextDecoration(TextDecorationLocation.Strikethrough,null,0,
                                            TextDecorationUnit.FontRecommended,
                                            TextDecorationUnit.FontRecommended)
                    })
                    : new TextDecorationCollection(new[]
                    {
                        new TextDecoration(TextDecorationLocation.Baseline,
                                            new Pen(Brushes.Transparent, 0),0,
                                            TextDecorationUnit.FontRecommended,
                                            TextDecorationUnit.FontRecommended)
                    });
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException("Not supported");
        }
    }
}
