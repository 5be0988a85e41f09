/*
 * Helpers that split a connection string into a case-insensitive map and format text with the
 * current culture.
 */
using System.Globalization;

namespace GallaTor.Extensions;

public static class StringExtensions {
    public static Dictionary<string, string> ParseConnectionString(this string cnxString) {
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Empty segments are dropped and only the first '=' splits, so "a=1;;B=x=y;c" gives a=1,
        // B=x=y and c with an empty value. A key repeated in any case keeps the last value.
        foreach (var segment in cnxString.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) {
            var keyValue = segment.Split('=', 2, StringSplitOptions.TrimEntries);
            values[keyValue[0]] = keyValue.Length > 1 ? keyValue[1] : string.Empty;
        }

        return values;
    }

    public static string ToFormat(this string format, params object[] args) {
        return string.Format(CultureInfo.CurrentCulture, format, args);
    }
}
