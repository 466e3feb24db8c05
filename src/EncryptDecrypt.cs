/*
 * Encrypts text for the config and save files. EncryptData UTF-8 encodes the text, encrypts it
 * with RijndaelManaged using the static key and IV, and returns Base64. DecryptData undoes those
 * steps in reverse order, so both sides must use the same key and IV.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public  static class EncryptDecrypt
{
    private static byte[] key = new byte[32]; // placeholder key
    private static byte[] Iv = new byte[16]; // placeholder IV

    public static string EncryptData(string content)
    {
        RijndaelManaged rm = new RijndaelManaged();
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, rm.CreateEncryptor(key, Iv), CryptoStreamMode.Write);
        byte[] ctxBytes = Encoding.UTF8.GetBytes(content);
        cs.Write(ctxBytes, 0, ctxBytes.Length);
        // FlushFinalBlock writes the padded last block before the bytes are taken from ms.
        cs.FlushFinalBlock();
        cs.Close();
        byte[] encryStreamBytes = ms.ToArray();
        ms.Close();
        string encryptText = Convert.ToBase64String(encryStreamBytes);
        return encryptText;
    }

    /// <summary>
    /// Input that is not valid Base64, or was not made with the same key, throws; DataManager
    /// catches this, while ConfigManager's loader does not.
    /// </summary>
    public static string DecryptData(string content)
    {
        //加密时使用了base64做了一次转码所以解密时要先转码
        byte[] encryStreamBytes = Convert.FromBase64String(content);

        RijndaelManaged rm = new RijndaelManaged();
        MemoryStream ms = new MemoryStream(encryStreamBytes, 0, encryStreamBytes.Length);
        CryptoStream cs = new CryptoStream(ms, rm.CreateDecryptor(key, Iv), CryptoStreamMode.Read);
        // StreamReader defaults to UTF-8, which matches the encoding used in EncryptData.
        StreamReader sr = new StreamReader(cs);
        string text = sr.ReadToEnd();
        cs.Close();
        ms.Close();

        return text;
    }

}
