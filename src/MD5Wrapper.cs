/*
 * Returns the MD5 digest of a string's UTF-8 bytes as lowercase hexadecimal text.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

[NotConverted]
[NotRenamed]
public static class MD5Wrapper
{
  [NotRenamed]
  public static string Md5Sum(string strToEncrypt)
  {
    var ue = new UTF8Encoding();
    byte[] bytes = ue.GetBytes(strToEncrypt);
    var md5 = new MD5CryptoServiceProvider();
    byte[] hashBytes = md5.ComputeHash(bytes);
    md5.Clear();
    string hashString = string.Empty;
    for (int i = 0; i < hashBytes.Length; i++)
    {
      // Base-16 conversion drops the leading zero, so padding keeps two characters per byte; for
      // example, 10 becomes "a" and then "0a".
      hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
    }
    return hashString.PadLeft(32, '0');
  }
}
