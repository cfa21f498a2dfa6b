using UnityEngine;

public static class PlayLifePref
{
    private static string FullKeyKey = "FullKey";
    private static int NewPlayerKeys = 5;

    public static int FullKey
    {
        get { return PlayerPrefs.GetInt(FullKeyKey, NewPlayerKeys); }
    }

    public static void AddFullKey(int number)
    {
        PlayerPrefs.SetInt(FullKeyKey, Mathf.Max(0, FullKey + number));
        PlayerPrefs.Save();
    }
}
