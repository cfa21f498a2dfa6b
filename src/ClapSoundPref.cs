/*
 * The clap setting is on when its stored int is 1, and by default.
 */
using UnityEngine;

public static class ClapSoundPref
{
    private static string ClapKey = "Clap";

    public static bool isClapOn()
    {
        return PlayerPrefs.GetInt(ClapKey, 1) == 1;
    }
}
