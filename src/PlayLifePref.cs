/*
 * Keeps the player's key count in a preference built with NewPlayerKeys, 5; AddFullKey clamps the
 * total at zero, so 2 keys plus -5 stores 0.
 */
using DanceTree;
using UnityEngine;

public static class PlayLifePref
{
    private static int NewPlayerKeys = 5;
    private static IntPreference FullKeyPreference = new IntPreference("FullKey", NewPlayerKeys);

    public static int FullKey
    {
        get { return FullKeyPreference.value; }
    }

    public static void AddFullKey(int number)
    {
        FullKeyPreference.value = Mathf.Max(0, FullKey + number);
    }
}
