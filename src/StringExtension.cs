/// <summary>
/// Parses text as an int, returning defaultValue for null, empty or unparsable text.
/// </summary>
public static class StringExtension
{
    public static int ToIntOrDefault(this string text, int defaultValue)
    {
        int value;
        return int.TryParse(text, out value) ? value : defaultValue;
    }
}
