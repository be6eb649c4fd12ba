/*
 * Validation rule that accepts any text System.TimeSpan.TryParse can read, such as "1.02:03:04",
 * and rejects everything else, including non-string values.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MovieMan.View.ValidationRules
{
  public class TimeSpanValidationRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      System.TimeSpan ts;

      if (!System.TimeSpan.TryParse(value as string, out ts))
        return new ValidationResult(false, "Enter a valid timespan in a format like <d.hh:mm:ss>.");

      return ValidationResult.ValidResult;
    }
  }
}
