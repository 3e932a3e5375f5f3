namespace PluginUpdaterUI;

/// <summary>Изменение состояния плагина, о котором оповещаются вкладки.</summary>
public enum PluginStatus
{
  /// <summary>Плагин установлен или обновлён.</summary>
  Updated,

  /// <summary>Плагин удалён.</summary>
  Deleted,
}
