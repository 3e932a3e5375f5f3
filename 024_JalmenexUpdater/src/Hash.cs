using System.Security.Cryptography;

namespace Jalmenex.Updater;

/// <summary>
/// Предоставляет функциональность для вычисления хеш-значений файлов с использованием алгоритма MD5.
/// </summary>
public static class Hash
{
	/// <summary>
	/// Вычисляет MD5-хеш для указанного файла.
	/// </summary>
	/// <param name="path">Путь к файлу, для которого нужно вычислить хеш.</param>
	/// <returns>Строковое представление хеш-значения файла.</returns>
	/// <exception cref="UpdaterException">Выбрасывается, если возникают ошибки ввода-вывода, проблемы с доступом к файлу или некорректный аргумент.</exception>
	/// <exception cref="IOException">FileNotFoundException или DirectoryNotFoundException, если файла или его папки нет: такой файл нужно загрузить.</exception>
	public static string ComputeMD5Checksum(string path)
	{
		try
		{
			using FileStream fs = File.OpenRead(path);
			byte[] bytes = new byte[fs.Length];
			_ = fs.Read(bytes, 0, (int)fs.Length);
			return BitConverter.ToString(_md5.ComputeHash(bytes)).Replace("-", string.Empty);
		}
		catch (IOException ex) when (ex is not FileNotFoundException and not DirectoryNotFoundException)
		{
			throw new UpdaterException(ex.Message, ex);
		}
		catch (ArgumentException ex)
		{
			throw new UpdaterException(ex.Message, ex);
		}
		catch (UnauthorizedAccessException ex)
		{
			throw new UpdaterException(ex.Message, ex);
		}
	}

	private static readonly MD5 _md5 = new MD5CryptoServiceProvider();
}
