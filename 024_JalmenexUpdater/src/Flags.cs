namespace Jalmenex.Updater;

/// <summary>
/// Флаги, указывающие, как должно обрабатываться обновление.
/// </summary>
[Flags]
public enum Flags
{
	/// <summary>
	/// Нет флагов
	/// </summary>
	None = 0,
	/// <summary>
	/// Необходимо выполнить после обновления
	/// </summary>
	PostExecutable = 1,
	/// <summary>
	/// Удалить
	/// </summary>
	Delete = 2,
	/// <summary>
	/// Остановить после обновления
	/// </summary>
	BreakIfUpdated = 4
}
