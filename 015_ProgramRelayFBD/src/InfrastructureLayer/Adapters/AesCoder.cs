/*
 * Encrypts and decrypts streams with AES under the key in _key. Encrypt writes the freshly
 * generated IV in clear ahead of the ciphertext. Decrypt reads an IV of the same length from the
 * front of its input and decrypts the rest with it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal class AesCoder : IEncryptor
{
    private readonly byte[] _key = Encoding.ASCII.GetBytes("AES_KEY_16_BYTES");
    public void Encrypt(Stream inputStream, Stream outputStream)
    {
        using Aes aesAlgorithm = Aes.Create();
        {
            aesAlgorithm.Key = _key;
            var iv = aesAlgorithm.IV;
            outputStream.Write(iv, 0, iv.Length);

            using CryptoStream cryptoStream = new(outputStream, aesAlgorithm.CreateEncryptor(), CryptoStreamMode.Write, leaveOpen: true);
            // leaveOpen keeps the caller's output stream open, and disposing the CryptoStream at
            // method end writes the final padded block.
            inputStream.CopyTo(cryptoStream);
        }
    }

    public void Decrypt(Stream encryptedStream, Stream outputStream)
    {
        using Aes aesAlgorithm = Aes.Create();
        {
            var iv = new byte[aesAlgorithm.IV.Length];
            // Throws only when the input yields no bytes at all for the IV.
            if (encryptedStream.Read(iv, 0, iv.Length) == 0)
            {
                throw new InvalidOperationException();
            }

            using CryptoStream cryptoStream = new(encryptedStream, aesAlgorithm.CreateDecryptor(_key, iv), CryptoStreamMode.Read, leaveOpen: true);
            cryptoStream.CopyTo(outputStream);
        }
    }
}
