/*
 * Converts strings to and from Base64 text with DES in ECB mode and PKCS7 padding, using the ASCII
 * bytes of KEY as both key and IV. encrypt goes UTF-8 bytes, cipher, Base64; decrypt runs those
 * steps backwards, so only text that encrypt produced with the same KEY round-trips.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class DESEncrypt
{
    private static string KEY = "YOUR_KEY";

    public static string encrypt(string input)
    {
        DESCryptoServiceProvider mCrypt = new DESCryptoServiceProvider();
        mCrypt.Mode = CipherMode.ECB;
        mCrypt.Padding = PaddingMode.PKCS7;

        byte[] buffer = Encoding.UTF8.GetBytes(input);
        MemoryStream stream = new MemoryStream();

        // DES accepts only an 8-byte key, so setting Key throws if KEY's ASCII form has any other
        // length.
        mCrypt.Key = Encoding.ASCII.GetBytes(KEY);
        mCrypt.IV = Encoding.ASCII.GetBytes(KEY);

        CryptoStream cs = new CryptoStream(stream, mCrypt.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(buffer, 0, buffer.Length);
        cs.FlushFinalBlock();

        byte[] b1 = stream.ToArray();

        return System.Convert.ToBase64String(b1);
    }

    public static string decrypt(string input)
    {
        DESCryptoServiceProvider mCrypt = new DESCryptoServiceProvider();
        mCrypt.Mode = CipherMode.ECB;
        mCrypt.Padding = PaddingMode.PKCS7;

        mCrypt.Key = Encoding.ASCII.GetBytes(KEY);
        mCrypt.IV = Encoding.ASCII.GetBytes(KEY);
        using (MemoryStream mstream = new MemoryStream())
        {
            // Malformed Base64 throws FormatException here; ciphertext with bad padding throws
            // CryptographicException at FlushFinalBlock.
            byte[] b1 = Convert.FromBase64String(input);
            using (CryptoStream cstream = new CryptoStream(mstream, mCrypt.CreateDecryptor(), CryptoStreamMode.Write))
            {
                cstream.Write(b1, 0, b1.Length);
                cstream.FlushFinalBlock();
            }
            return Encoding.UTF8.GetString(mstream.ToArray());

        }

    }

}
