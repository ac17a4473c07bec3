using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElviLor.Encryption
{
  /// <summary>
  /// Cifra los valores que se envían al servicio web
  /// </summary>
  public static class AesOperation
  {
    /// <summary>
    /// Cifra el texto con AES (CBC, PKCS7, IV en ceros) usando los 32 bytes UTF-8 de la llave
    /// </summary>
    /// <returns>String - El texto cifrado en Base64</returns>
    public static string EncryptString(string key, string plainText)
    {
      using (Aes aes = Aes.Create())
      {
        aes.Key = Encoding.UTF8.GetBytes(key);
        aes.IV = new byte[16];
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        using (MemoryStream ms = new MemoryStream())
        {
          using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
          using (StreamWriter sw = new StreamWriter(cs))
          {
            sw.Write(plainText);
          }
          return Convert.ToBase64String(ms.ToArray());
        }
      }
    }
  }
}
