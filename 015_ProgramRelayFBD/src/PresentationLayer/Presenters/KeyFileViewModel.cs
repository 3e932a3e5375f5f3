using System;
using System.IO;
using System.Security.Cryptography;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    /// <summary>
    /// Создание файла ключа защиты программы: случайное значение ключа записывается четырьмя
    /// байтами в папку ключей проектов, в файл с расширением .olkey, который потом читает
    /// <see cref="InfrastructureLayer.Adapters.ProgramKeyReader"/>.
    /// </summary>
    public sealed class KeyFileViewModel
    {
        private const string KeyFileExtension = ".olkey";

        /// <summary>
        /// Имя созданного файла без расширения; null, пока файл не создан.
        /// </summary>
        public string KeyFileName { get; private set; }

        /// <summary>
        /// An existing key is never replaced, since the programs written with it would no longer
        /// match.
        /// </summary>
        public void Create(string keyFileName)
        {
            if (string.IsNullOrWhiteSpace(keyFileName))
                throw new InvalidOperationException(Resources.ShouldSelectKeyFile);

            var keyFilePath = Path.Combine(Brand.Current.ProjectKeysPath, keyFileName + KeyFileExtension);
            if (File.Exists(keyFilePath))
                throw new InvalidOperationException(Resources.KeyFileNotCreated);

            var key = new byte[sizeof(uint)];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetNonZeroBytes(key);
            }

            try
            {
                Directory.CreateDirectory(Brand.Current.ProjectKeysPath);
                File.WriteAllBytes(keyFilePath, key);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                throw new InvalidOperationException(Resources.KeyFileNotCreated, ex);
            }

            KeyFileName = keyFileName;
        }
    }
}
