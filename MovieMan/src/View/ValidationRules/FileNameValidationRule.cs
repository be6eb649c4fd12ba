/*
 * Checks bound text as a file name or path through FileSystemHelper and reports a fixed error
 * message when it is rejected.
 */
using System.Globalization;
using System.Windows.Controls;
using MovieMan.Extensions;

namespace MovieMan.View.ValidationRules
{
    /// <summary>
    /// Validates whether or not windows allows the filename
    /// </summary>
    public class FileNameValidationRule : ValidationRule {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            bool result = FileSystemHelper.Helper.IsValidFileNameOrPath((string)value);
            return new ValidationResult(result, result ? string.Empty : "Invalid File name");
        }
    }
}
