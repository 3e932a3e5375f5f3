namespace Jalmenex.Updater;

/// <summary>
/// Отвечает за проверку, является ли новая версия приложения более высокой, сравнивая её с базовой версией.
/// </summary>
internal class VersionChecker
{
	private readonly Version _baseVersion;

	/// <summary>
	/// Инициализирует новый экземпляр класса <see cref="VersionChecker"/> с заданной базовой версией для сравнения.
	/// </summary>
	/// <param name="baseVersion">Базовая версия, с которой будет сравниваться новая версия.</param>
	/// <exception cref="ArgumentNullException">Выбрасывается, если <paramref name="baseVersion"/> равен null.</exception>
	public VersionChecker(Version baseVersion)
	{
		_baseVersion = baseVersion ?? throw new ArgumentNullException(nameof(baseVersion));
	}

	/// <summary>
	/// Определяет, является ли новая версия приложения более высокой по сравнению с базовой версией.
	/// </summary>
	/// <param name="newVersion">Новая версия приложения, которую необходимо сравнить с базовой.</param>
	/// <returns>True, если новая версия выше базовой; иначе false.</returns>
	public bool IsNewVersionHigher(Version newVersion)
	{
		return _baseVersion < newVersion;
	}
}
