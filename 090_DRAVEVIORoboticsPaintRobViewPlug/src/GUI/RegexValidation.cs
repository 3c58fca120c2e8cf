/*
 * Checks that an entered article number has the form 3HS, four digits, a hyphen and two digits,
 * and returns a WPF validation result that carries an error message when it does not.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.GUI
{
    public class RegexValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (ValidateArticleNumber(value.ToString()))
            {
                return new ValidationResult(true, null);
            }

            return new ValidationResult(false, "Please enter a valid 3HS number (e.g. 3HS0864-01)");
        }

        public bool ValidateArticleNumber(string article)
        {
            // The inline (?i) makes the whole match case-insensitive, so "3hs0864-01" passes; the
            // anchors reject extra text, so "3HS0864-012" fails.
            Regex regex = new Regex(@"^(?i)3HS\d{4}-\d{2}$");
            return regex.IsMatch(article);
        }
    }
}
