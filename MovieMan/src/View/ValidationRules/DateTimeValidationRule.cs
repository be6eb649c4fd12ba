/*
 * Checks that bound text is a day-month-year date, accepting dots, dashes or slashes as
 * separators, and returns an error message when none matches.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MovieMan.View.ValidationRules {
    /// <summary>
    /// Validates date and time.
    /// </summary>
    public class DateTimeValidationRule: ValidationRule {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            DateTime time;
            // Two-digit day and month with four-digit year are required, so " 05/03/2021 " passes
            // after whitespace trimming but "5/3/2021" fails.
            bool result = DateTime.TryParseExact( (string)value, new[] { "dd.MM.yyyy", "dd-MM-yyyy", "dd/MM/yyyy" }, null, DateTimeStyles.AllowInnerWhite | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AssumeLocal, out time );
            return new ValidationResult( result, result?string.Empty:"Invalid date or time format" );
        }
    }
}
