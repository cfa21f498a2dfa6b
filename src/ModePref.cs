using UnityEngine;

public static class ModePref
{
    public enum Mode
    {
        Easy,
        Hard
    }

    private static string ModeKey = "Mode";

    public static Mode mode
    {
        get { return (Mode)PlayerPrefs.GetInt(ModeKey, 0); }
        set
        {
            PlayerPrefs.SetInt(ModeKey, (int)value);
            PlayerPrefs.Save();
        }
    }
}
