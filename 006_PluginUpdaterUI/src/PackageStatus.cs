namespace PluginUpdaterUI;

/// <summary>Состояние пакета.</summary>
internal class PackageStatus
{
  #region Constructors

  /// <summary>Конструктор.</summary>
  /// <param name="isInstalled">Признак установленного пакета.</param>
  /// <param name="needUpdate">Признак наличия обновения.</param>
  /// <param name="maxVersion">Максимальная версия доступного обновления.</param>
  public PackageStatus(bool isInstalled, bool needUpdate, string? maxVersion)
  {
    // Immutable snapshot; all three values are fixed at construction.
    IsInstalled = isInstalled;
    NeedUpdate = needUpdate;
    // May be null, for example when no update is available.
    MaxVersion = maxVersion;
  }

  #endregion Constructors

  #region Properties

  /// <summary>Признак установленного пакета.</summary>
  internal bool IsInstalled { get; }

  /// <summary>Признак наличия обновения.</summary>
  internal bool NeedUpdate { get; }

  /// <summary>Максимальная версия доступного обновления.</summary>
  internal string? MaxVersion { get; }

  #endregion Properties
}
