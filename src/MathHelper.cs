/// <summary>
/// Clamps an int into the range min to max, testing min before max.
/// </summary>
public static class MathHelper
{
    public static int Clamp(int value, int min, int max)
    {
        return value < min ? min : value > max ? max : value;
    }
}
