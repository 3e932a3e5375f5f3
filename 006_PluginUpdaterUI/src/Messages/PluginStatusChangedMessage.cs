namespace PluginUpdaterUI.Messages;

/// <summary>Сообщение об изменении состояния плагина.</summary>
public class PluginStatusChangedMessage
{
  #region Constructors

  /// <summary>Конструктор.</summary>
  /// <param name="id">Идентификатор пакета плагина.</param>
  /// <param name="newStatus">Новое состояние плагина.</param>
  public PluginStatusChangedMessage(string id, PluginStatus newStatus)
  {
    Id = id;
    NewStatus = newStatus;
  }

  #endregion Constructors

  #region Properties

  /// <summary>Идентификатор пакета плагина.</summary>
  public string Id { get; }

  /// <summary>Новое состояние плагина.</summary>
  public PluginStatus NewStatus { get; }

  #endregion Properties
}
