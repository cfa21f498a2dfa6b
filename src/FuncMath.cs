/// <summary>
/// Small numeric helpers: the range test includes both bounds, and laydau returns -1, 0 or 1 by the
/// sign of x.
/// </summary>
public static class FuncMath
{
    public static bool isBeetween(float value, float min, float max)
    {
        return value >= min && value <= max;
    }

    public static float laydau(float x)
    {
        return x > 0 ? 1 : x < 0 ? -1 : 0;
    }

    public static long Max(long a, long b)
    {
        return a > b ? a : b;
    }
}
