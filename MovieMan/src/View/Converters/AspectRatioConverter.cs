/*
 * Formats a width and height pair of ints as an aspect ratio, either as a decimal ratio to one or
 * as a reduced whole-number ratio adjusted toward familiar forms; a non-int value or -1 in either
 * position gives "n/a".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MovieMan.View.Converters
{
    public class AspectRatioConverter : IMultiValueConverter
    {
        public AspectRatioConverter() {
            CutToOne = false;
        }

        public bool CutToOne { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (!(values[0] is int && values[1] is int))
                return "n/a";

            int x = (int) values[0];
            int y = (int) values[1];

            if (x == -1 || y == -1)
                return "n/a";

            // With CutToOne set, 1920 and 800 give "2.40 : 1".
            if (CutToOne)
                return String.Format("{0:0.00} : 1", x/(double) y);

            // Dividing by the GCD reduces the pair to lowest terms, after which the loop's next
            // GCD is 1; 1920 and 1080 reduce to 16 and 9.
            int greatestCommonDivisor = GetGreatestCommonDivisor(x,y);
            while (greatestCommonDivisor != 1) {
                x /= greatestCommonDivisor;
                y /= greatestCommonDivisor;
                greatestCommonDivisor = GetGreatestCommonDivisor(x,y);
            }

            // A denominator of 5 is doubled, so 1280 by 800 (8:5) reads "16 : 10".
            if (y == 5) {
                x *= 2;
                y *= 2;
            }

            // Any 3-denominator ratio except 4:3 is tripled, so 5:3 reads "15 : 9".
            if (y == 3 && x != 4) {
                x *= 3;
                y *= 3;
            }

            return String.Format("{0} : {1}",x,y);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Euclid's algorithm: 1920 and 1080 step through remainders 840, 240, 120 and 0, returning
        /// 120.
        /// </summary>
        private int GetGreatestCommonDivisor(int a, int b) {
            while (b != 0) {
                int temp = a % b;
                a = b;
                b = temp;
            }

            return a;
        }
    }
}
