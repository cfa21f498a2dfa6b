using System;
using System.Text;

/// <summary>
/// The coin pref's encoding: the text's bytes mixed with a key, in Base64.
/// </summary>
public static class EncryptString
{
    private static byte[] Key = Encoding.UTF8.GetBytes("coin pref");

    public static string Encrypt(string text)
    {
        return Convert.ToBase64String(Mix(Encoding.UTF8.GetBytes(text)));
    }

    public static string Decrypt(string text)
    {
        return Encoding.UTF8.GetString(Mix(Convert.FromBase64String(text)));
    }

    private static byte[] Mix(byte[] bytes)
    {
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] ^= Key[i % Key.Length];
        }
        return bytes;
    }
}
