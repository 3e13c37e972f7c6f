/*
 * Provides AES (Rijndael, CBC mode, PKCS7 padding) encryption and decryption in two forms. One
 * takes and returns raw bytes. The other takes strings, with UTF-8 plaintext and Base64
 * ciphertext. Each method builds its own RijndaelManaged and uses the key string's UTF-8 bytes as
 * both Key and IV, so an encrypt and decrypt pair only needs the same key string. Because the IV
 * must match the 16-byte block size, the key must encode to exactly 16 UTF-8 bytes. Any other
 * length makes setting Key or IV throw.
 */
using System.Security.Cryptography;
using System.Text;

namespace Common.Infrastructure.Security
{
    /// <summary>
    /// 加密服务
    /// </summary>
    public class EncryptionService
    {
        /// <summary>
        /// AES加密（字节类型，参数）
        /// </summary>
        /// <param name="toEncryptArray"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] AesEncryptByte(byte[] toEncryptArray, string key)
        {
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                IV = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();
            // TransformFinalBlock handles the whole array in one call and adds PKCS7 padding, so
            // 20 input bytes become 32 and exactly 16 also become 32.
            return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        }

        /// <summary>
        /// AES解密（字节类型，参数）
        /// </summary>
        /// <param name="toEncryptArray"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] AesDecryptByte(byte[] toEncryptArray, string key)
        {
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                IV = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            var cTransform = rm.CreateDecryptor();
            // Decryption removes the PKCS7 padding and throws CryptographicException when the key
            // or data does not match.
            return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        }

        #region -- 设备SN加密、解密和发送 --
        /// <summary>
        /// 设备SN加密
        /// </summary>
        /// <param name="pToEncrypt"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AesEncrypt(string pToEncrypt, string key)
        {
            // Null or empty text returns null. AesDecrypt has no such check, and
            // Convert.FromBase64String throws on null or invalid Base64.
            if (string.IsNullOrEmpty(pToEncrypt))
                return null;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(pToEncrypt);
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                IV = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// 设备SN解密
        /// </summary>
        /// <param name="pToDecrypt"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AesDecrypt(string pToDecrypt, string key)
        {
            byte[] toDecryptArray = System.Convert.FromBase64String(pToDecrypt);
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                IV = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            return Encoding.UTF8.GetString(resultArray);
        }
        #endregion
    }
}
