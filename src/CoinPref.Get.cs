/*
 * Reads the coin count from PlayerPrefs after decrypting it; no stored value means zero.
 */
using UnityEngine;

public static partial class CoinPref
{
    public static long getCoin()
    {
        string stored = PlayerPrefs.GetString(coinKey, "");
        return stored.Length == 0 ? 0 : long.Parse(EncryptString.Decrypt(stored));
    }
}
