using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Jalmenex.MxProtocolCommon.Cryptography
{
    /// <summary>
    /// Encrypts the files kept on the device with DES under the device password. The key is the
    /// first half of the MD5 of the password in code page 1251 and the initialization vector the
    /// second half.
    /// </summary>
    /// <remarks>
    /// Decrypting with another password breaks the padding, which surfaces as
    /// <see cref="CryptographicException"/>.
    /// </remarks>
    public sealed class MxDesCrypter
    {
        private static readonly Encoding PasswordEncoding = Encoding.GetEncoding(1251);

        public byte[] Encrypt(byte[] data, string password)
        {
            using (var des = CreateAlgorithm(password))
            using (var encryptor = des.CreateEncryptor())
            {
                return Transform(data, encryptor);
            }
        }

        public byte[] Decrypt(byte[] data, string password)
        {
            using (var des = CreateAlgorithm(password))
            using (var decryptor = des.CreateDecryptor())
            {
                return Transform(data, decryptor);
            }
        }

        private static DES CreateAlgorithm(string password)
        {
            if (password == null)
                throw new ArgumentNullException(nameof(password));

            byte[] hash;
            using (var md5 = MD5.Create())
            {
                hash = md5.ComputeHash(PasswordEncoding.GetBytes(password));
            }

            var des = DES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            des.Key = hash.Take(8).ToArray();
            des.IV = hash.Skip(8).Take(8).ToArray();
            return des;
        }

        private static byte[] Transform(byte[] data, ICryptoTransform transform)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            using (var result = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(result, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                }

                return result.ToArray();
            }
        }
    }
}
