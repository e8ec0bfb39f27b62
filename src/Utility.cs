using System.Globalization;

public static class Utility
{
    /// <summary>
    /// Number with thousands separators, e.g. 12345 gives "12,345".
    /// </summary>
    public static string FormatNumberWithComma(int value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }
}
