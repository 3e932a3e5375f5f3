namespace Jalmenex.Updater;

/// <summary>
/// Параметр.
/// </summary>
public sealed class Parameter
{
	/// <summary>
	/// Имя параметра
	/// </summary>
	private readonly string? name;
	private string? hash;
	private Flags flags;
	[NonSerialized]
	private string? error;
	private string? fullName;
	[NonSerialized]
	private string? _version;
	private string? fileComparison;
	[NonSerialized]
	private bool isUpdated;
	private bool _checkDisabled;

	/// <summary>
	/// Получает или задает, отключена ли проверка на обновление.
	/// </summary>
	public bool CheckDisabled
	{
		get
		{
			return _checkDisabled;
		}
		set
		{
			_checkDisabled = value;
		}
	}

	/// <summary>
	/// Получает или устанавливает файл, который следует подменять при обновлении
	/// </summary>
	public string? SourceFileName { get; set; }

	/// <summary>
	/// Получает или устанавливает параметры командной строки
	/// </summary>
	public string? CommandArguments { get; set; }

	/// <summary>
	/// Получает или задает значение, которое определяет, завершено ли обновление.
	/// </summary>
	public bool IsUpdated
	{
		get
		{
			return isUpdated;
		}
		set
		{
			isUpdated = value;
		}
	}

	/// <summary>
	/// Получает или задает список файлов, которые связаны с этим параметром для сравнения.
	/// </summary>
	public string? FileComparison
	{
		get
		{
			return fileComparison;
		}
		set
		{
			fileComparison = value;
		}
	}

	/// <summary>
	/// Версия приложения
	/// </summary>
	/// <remarks>Использовать это свойство относительно версии приложения, а не версии файла для обновления.</remarks>
	public string Version
	{
		get
		{
			if (!string.IsNullOrEmpty(_version))
			{
				return _version;
			}

			return string.Empty;
		}
		set
		{
			_version = value;
		}
	}

	/// <summary>
	/// Получает или задает флаги, указывающие, как должно обрабатываться обновление.
	/// </summary>
	public Flags Flags
	{
		get
		{
			return flags;
		}
		set
		{
			flags = value;
		}
	}

	/// <summary>
	/// Файл для обновления, загруженный из сервера
	/// </summary>
	public string? FileLoaded
	{
		get
		{
			return fullName;
		}
		set
		{
			fullName = value;
		}
	}

	/// <summary>
	/// Ошибка обновления
	/// </summary>
	public string? Error
	{
		get
		{
			return error;
		}
		set
		{
			error = value;
		}
	}

	/// <summary>
	/// Контрольная сумма MD5
	/// </summary>
	public string? Hash
	{
		get
		{
			return hash;
		}
		set
		{
			hash = value;
		}
	}

	/// <summary>
	/// Имя файла
	/// </summary>
	public string? Name
	{
		get
		{
			return name;
		}
	}

	/// <summary>
	/// Конструктор параметра
	/// </summary>
	/// <param name="attr">Строка с атрибутами</param>
	public Parameter(string attr)
	{
		var split = attr.Split(' ');
		try
		{
			name = split[0];
			hash = split[1];
			flags = (Flags)Enum.Parse(typeof(Flags), split[2], true);
		}
		catch (IndexOutOfRangeException)
		{
		}
	}

	public override string? ToString() => name;
}
