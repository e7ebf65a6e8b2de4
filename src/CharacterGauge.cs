/// <summary>
/// Counts whole steps toward Max; Update takes one Max off once Value reaches it, so Value 12 with
/// Max 10 becomes 2 and returns true.
/// </summary>
public class CharacterGauge
{
    public bool Active;
    public int Max = 10;

    public int Value { get; private set; }

    public void Increase(int value)
    {
        Value += value;
    }

    public bool Update()
    {
        if (Value >= Max)
        {
            Value -= Max;
            return true;
        }
        return false;
    }
}
