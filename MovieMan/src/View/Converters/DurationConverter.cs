/*
 * Formats a TimeSpan as one number in the largest unit it reaches: seconds under a minute, minutes
 * under an hour, hours under a day, days beyond. Postfixes holds the unit words in that order, and
 * Short supplies abbreviated ones that can be assigned in their place.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
    [ValueConversion(typeof(TimeSpan),typeof(string))]
    public class DurationConverter : IValueConverter
    {
        public DurationConverter() {
            Postfixes = new[] { "seconds", "minutes", "hours", "days" };
        }

        /// <summary>
        /// Builds a new array on each read, so assigning it to Postfixes never shares one instance
        /// between converters.
        /// </summary>
        public static string[] Short {
            get { return new[] { "s", "min", "h", "d" }; }
        }

        public string[] Postfixes { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes through as null; any other non-TimeSpan value throws at the cast.
            if (value == null)
                return null;

            TimeSpan timeSpan = (TimeSpan) value;
            
            if (timeSpan.TotalMinutes < 1) {
                // The format puts the space before the unit, so postfixes carry none.
                return String.Format("{0:0.0} {1}",timeSpan.TotalSeconds,Postfixes[0]);
            }
            else if (timeSpan.TotalHours < 1) {
                return String.Format("{0:0.0} {1}", timeSpan.TotalMinutes, Postfixes[1]);
            }
            else if (timeSpan.TotalDays < 1) {
                // Ten hours or more drop the decimal: 90 minutes gives "1.5 hours", 13 hours 12
                // minutes gives "13 hours".
                var format = timeSpan.TotalHours >= 10 ? "{0:0} {1}" : "{0:0.0} {1}";
                return String.Format(format,timeSpan.TotalHours,Postfixes[2]);
            }
            else {
                // Same rule for days: 36 hours gives "1.5 days", 12 days gives "12 days".
                var format = timeSpan.TotalDays >= 10 ? "{0:0} {1}" : "{0:0.0} {1}";
                return String.Format(format, timeSpan.TotalDays, Postfixes[3]);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
