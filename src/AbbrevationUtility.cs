using System;
using System.Globalization;

/// <summary>
/// Short form of big numbers: 1500 is "1.5K", then M, B, T, and after those aa, ab, ac and on.
/// </summary>
public static class AbbrevationUtility
{
    private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

    public static string AbbreviateNumber(double number, bool money = false)
    {
        if (double.IsNaN(number) || double.IsInfinity(number))
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        var value = Math.Abs(number);
        var tier = 0;
        while (Math.Round(value, 2) >= 1000)
        {
            value /= 1000;
            tier++;
        }

        // The money counters' form rounds down, so a counter never shows more money than there is:
        // 1999 is "1.99K" there and "2K" elsewhere. The inner rounding drops float noise first.
        if (money)
        {
            value = Math.Floor(Math.Round(value * 100, 3)) / 100;
        }

        var suffix = tier < suffixes.Length
            ? suffixes[tier]
            : $"{(char)('a' + (tier - suffixes.Length) / 26)}{(char)('a' + (tier - suffixes.Length) % 26)}";
        return (number < 0 ? "-" : "") + value.ToString("0.##", CultureInfo.InvariantCulture) + suffix;
    }
}
