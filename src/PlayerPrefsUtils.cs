using System.Globalization;
using UnityEngine;

/// <summary>
/// Doubles in PlayerPrefs, which only holds floats: kept as round-trip text, so they come back exactly.
/// </summary>
public static class PlayerPrefsUtils
{
    public static double GetDouble(string key, double defaultValue = 0)
    {
        return double.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            ? value
            : defaultValue;
    }

    public static void SetDouble(string key, double value)
    {
        PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }
}
