/*
 * Builds a '|'-separated field list: the one-argument Append adds a single field and the
 * two-argument forms add a name field then a value field, so Append("a", true) followed by
 * Append("x") gives "a|1|x".
 */
using System.Globalization;
using System.Linq;
using System.Text;

public class ServerSetMessageBuilder
{
    /// <summary>
    /// Counts the Append calls so far; a separator is written before every entry except the first.
    /// </summary>
    private int _count;
    private StringBuilder _stringBuilder = new StringBuilder();

    public void Append(string text)
    {
        if (_count > 0)
            _stringBuilder.Append("|");

        _stringBuilder.Append(text);
        ++_count;
    }

    public void Append(string valueName, bool value)
    {
        Append(valueName, value ? "1" : "0");
    }

    public void Append(string valueName, int value)
    {
        Append(valueName, value.ToString());
    }

    public void Append(string valueName, float value)
    {
        // Uses float.ToString with the invariant culture, so the decimal separator does not depend on
        // device settings.
        Append(valueName, value.ToString(CultureInfo.InvariantCulture));
    }

    public void Append(string valueName, string value)
    {
        if (_count > 0)
            _stringBuilder.Append("|");

        _stringBuilder.Append(valueName);
        _stringBuilder.Append("|");
        _stringBuilder.Append(value);
        ++_count;
    }

    /// <summary>
    /// Returns the text built so far and leaves the builder as it is, so later Append calls keep
    /// extending it.
    /// </summary>
    public string GetText()
    {
        return _stringBuilder.ToString();
    }
}
