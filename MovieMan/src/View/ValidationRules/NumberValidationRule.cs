/*
 * WPF validation rule that accepts text only if it parses as a number, optionally limited to whole
 * numbers and to an inclusive Min to Max range set through its properties.
 */
using System.Globalization;
using System.Windows.Controls;

namespace MovieMan.View.ValidationRules
{
  public class NumberValidationRule : ValidationRule
  {
    /// <summary>
    /// By default only whole numbers pass and no range is enforced, with Min and Max unbounded.
    /// </summary>
    public NumberValidationRule()
    {
      this.MustBeInRange = false;
      this.AllowFloatingPoints = false;
      this.Min = double.NegativeInfinity;
      this.Max = double.PositiveInfinity;
    }

    public double Max { get; set; }
    public double Min { get; set; }
    public bool MustBeInRange { get; set; }
    public bool AllowFloatingPoints { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      double inputValue;

      if (!double.TryParse(value as string, out inputValue))
        return new ValidationResult(false, "Enter a valid number.");

      // Text like "2.5" passes the double parse above but fails here, so fractions are rejected
      // unless AllowFloatingPoints is set.
      if(!this.AllowFloatingPoints)
      {
        int i;
        if (!int.TryParse(value as string, out i))
          return new ValidationResult(false, "Enter a valid number.");

        inputValue = i;  
      }

      if(this.MustBeInRange)
      {
        // Bounds are inclusive: with Min 1 and Max 10, both 1 and 10 pass and 11 fails.
        if ((inputValue < this.Min) || (inputValue > this.Max))
          return new ValidationResult(false, string.Format("Enter a number between {0} and {1}.", this.Min, this.Max));
      }

      return ValidationResult.ValidResult;
    }
  }
}
