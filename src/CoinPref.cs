/*
 * Adds a signed amount to the coin total kept in PlayerPrefs, never storing below zero.
 */
using UnityEngine;

public static partial class CoinPref
{
    private static string coinKey = "abcd";
    public static void addCoin(long number)
    {
        // Example: total 5 plus -8 gives -3, which is clamped to 0 before EncryptString.Encrypt.
        PlayerPrefs.SetString(coinKey, EncryptString.Encrypt(FuncMath.Max(0, (getCoin() + number)).ToString()));
        PlayerPrefs.Save();
    }
}
