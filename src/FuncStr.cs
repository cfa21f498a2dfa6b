using System.Globalization;
using UnityEngine;

public static class FuncStr
{
    /// <summary>"ee4c4c" (or "ee4c4cff" with alpha) to a Color.</summary>
    public static Color parseColor(string hex)
    {
        float Channel(int i) => i + 2 <= hex.Length ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
        return new Color(Channel(0), Channel(2), Channel(4), Channel(6));
    }
}
