/*
 * Encrypts strings with TripleDES and Base64-encodes the result, and reverses this; both
 * directions derive the same key by MD5-hashing the UTF-8 bytes of SECRET_KEY.
 */
using System;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;

public class EncryptionController
{
    private static String SECRET_KEY = "ENCRYPTION_KEY_PLACEHOLDER";

    public EncryptionController() { }

    public static string encrypt(string input)
    {
        byte[] myEncryptedArray = UTF8Encoding.UTF8.GetBytes(input);
        MD5CryptoServiceProvider myMD5 = new MD5CryptoServiceProvider();
        // MD5 yields 16 bytes, which TripleDES accepts as a two-part key.
        byte[] myKey = myMD5.ComputeHash(UTF8Encoding.UTF8.GetBytes(SECRET_KEY));
        TripleDESCryptoServiceProvider myTDESAlgorithm = new TripleDESCryptoServiceProvider();
        myTDESAlgorithm.Key = myKey;
        // ECB encrypts each 8-byte block on its own and PKCS7 pads the input to whole blocks, so a
        // 5-byte string becomes one 8-byte block before Base64.
        myTDESAlgorithm.Mode = CipherMode.ECB;
        myTDESAlgorithm.Padding = PaddingMode.PKCS7;
        ICryptoTransform myCryptoTransform = myTDESAlgorithm.CreateEncryptor();
        byte[] myResutArray = myCryptoTransform.TransformFinalBlock(myEncryptedArray, 0, myEncryptedArray.Length);
        myTDESAlgorithm.Clear();
        return Convert.ToBase64String(myResutArray, 0, myResutArray.Length);
    }

    public static string decrypt(string input)
    {
        // Input must be Base64 text produced by encrypt with the same key; other text can make
        // FromBase64String or the final transform throw.
        byte[] myDecryptArray = Convert.FromBase64String(input);
        MD5CryptoServiceProvider myMD5 = new MD5CryptoServiceProvider();
        byte[] myKey = myMD5.ComputeHash(UTF8Encoding.UTF8.GetBytes(SECRET_KEY));
        TripleDESCryptoServiceProvider myTDESAlgorithm = new TripleDESCryptoServiceProvider();
        myTDESAlgorithm.Key = myKey;
        myTDESAlgorithm.Mode = CipherMode.ECB;
        myTDESAlgorithm.Padding = PaddingMode.PKCS7;
        ICryptoTransform myCryptoTransform = myTDESAlgorithm.CreateDecryptor();
        byte[] myResultArray = myCryptoTransform.TransformFinalBlock(myDecryptArray, 0, myDecryptArray.Length);
        myTDESAlgorithm.Clear();
        return UTF8Encoding.UTF8.GetString(myResultArray);
    }    
}
