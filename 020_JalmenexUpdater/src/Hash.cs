/*
 * Computes a file's MD5 checksum as an uppercase hex string with no separators. It reads the whole
 * file into memory and hashes it with one shared MD5 instance. IO, argument and access failures
 * are rethrown as UpdaterException, keeping the original message.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Jalmenex.Updater {
    public static class Hash {
        /// <exception cref="UpdaterException">Пробрасывается, если не удалось открыть файл для чтения.</exception>
        public static string ComputeMD5Checksum(string path) {
            try {
                using (FileStream fs = File.OpenRead(path)) {
                    byte[] fileData = new byte[fs.Length];
                    fs.Read(fileData, 0, (Int32)fs.Length);
                    byte[] checkSum = _md5.ComputeHash(fileData);
                    // For example, bytes 0A FF become "0A-FF" and then "0AFF".
                    return BitConverter.ToString(checkSum).Replace("-", String.Empty);
                }
            }
            catch (IOException ex) {
                throw new UpdaterException(ex.Message, ex);
            }
            catch (ArgumentException ex) {
                throw new UpdaterException(ex.Message, ex);
            }
            catch (UnauthorizedAccessException ex) {
                throw new UpdaterException(ex.Message, ex);
            }
        }

        private static readonly MD5 _md5 = new MD5CryptoServiceProvider();
    }
}
