/*
 * Turns a byte count into a readable size by dividing by 1024 and stepping through the postfixes
 * until the size is no more than 1024 or the last postfix is reached; -1 gives "n/a".
 */
using System;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
    [ValueConversion(typeof(long),typeof(string))]
    public class FileSizeConverter : IValueConverter
    {

        public FileSizeConverter() {
            Postfixes = new[] {"B", "KB", "MB", "GB", "TB"};
        }

        public string[] Postfixes { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double size = System.Convert.ToDouble(value);

            if (size == -1)
                return "n/a";

            int postfixIndex = 0;
            // The test is strictly greater, so exactly 1024 bytes shows "1024.0 B"; 1536 bytes
            // gives "1.5 KB", and sizes past the TB range keep growing in TB.
            while (size > 1024 && postfixIndex < Postfixes.Length - 1) {                
                size /=1024;
                postfixIndex++;
            }

            return String.Format("{0:0.0} {1}",size,Postfixes[postfixIndex]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
