namespace Jalmenex.Updater;

/// <summary>
/// Представляет ошибки, вызванные при обновлении
/// </summary>
public class UpdaterException : Exception
{
	/// <summary>
	/// Создает экземпляр <see cref="UpdaterException"/>
	/// </summary>
	/// <param name="msg">Сообщение</param>
	/// <returns>Экземляр класса</returns>
	public UpdaterException(string msg) : base(msg)
	{
	}

	/// <summary>
	/// Создает экземпляр <see cref="UpdaterException"/>
	/// </summary>
	/// <param name="msg">Сообщение</param>
	/// <param name="ex">Исключение</param>
	/// <returns>Экземляр класса</returns>
	public UpdaterException(string msg, Exception ex) : base(msg, ex)
	{
	}
}
