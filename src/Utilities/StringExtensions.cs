using System.Globalization;
using System.Text.RegularExpressions;

namespace Utilities
{
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Spaces between the words of a name: "PaymentDeclined" becomes "Payment Declined".
        /// </summary>
        public static string AddSpaces(this string text)
        {
            return Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])", " ");
        }
    }
}
