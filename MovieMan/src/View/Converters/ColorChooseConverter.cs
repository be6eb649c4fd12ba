/*
 * Picks a brush for an integer by cycling through a palette, six pastel colors by default, so
 * equal integers always get the same color; negative and non-integer values give a transparent
 * brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace MovieMan.View.Converters
{
    [ValueConversion(typeof(int),typeof(Brush))]
    public class ColorChooseConverter : IValueConverter
    {
        public ColorChooseConverter() {
            BrushColors = new[] {
                                    Color.FromRgb(255,168,168),
                                    Color.FromRgb(239,255,102),
                                    Color.FromRgb(148,255,127),
                                    Color.FromRgb(163,255,222),
                                    Color.FromRgb(163,163,255),
                                    Color.FromRgb(204,204,204)
                                };
        }
        
        /// <summary>
        /// Can be replaced from XAML or code; its length sets how many integers pass before colors
        /// repeat.
        /// </summary>
        public Color[] BrushColors { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int) {
                // The index wraps with modulo, so 7 with the six default colors selects the second
                // entry.
                return (int) value < 0
                        ? new SolidColorBrush(Colors.Transparent)
                        : new SolidColorBrush( BrushColors[(int) value%BrushColors.Length]);
            }
            else
                return new SolidColorBrush(Colors.Transparent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
