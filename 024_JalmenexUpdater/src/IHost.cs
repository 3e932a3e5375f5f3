namespace Jalmenex.Updater;

/// <summary>
/// Устанавливает текст в хосте.
/// </summary>
public interface IHost
{
	/// <summary>
	/// Устанавливает текст в интерфейсе.
	/// </summary>
	/// <param name="text">Текст для установки.</param>
	void SetText(string text);
}
