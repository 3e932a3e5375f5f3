using Jalmenex.ExternalInterfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.Helper
{
  /// <summary>
  /// Класс для отправки команды в трубу
  /// </summary>
  internal sealed class PipeLineCommand : IAsyncCommand
  {
    #region Члены

    private readonly string _pipeName;
    private readonly Action<string> _action;

    #endregion

    #region Конструкторы

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="pipeName">Канал связи</param>
    /// <param name="action">Действие</param>
    public PipeLineCommand(string pipeName, Action<string> action)
    {
      _pipeName = pipeName;
      _action = action;
    }
    
    #endregion

    #region Методы

    /// <summary>
    /// Выполнить действие
    /// </summary>
    /// <param name="token">Токен сброса</param>
    public Task ExecuteAsync(CancellationToken token)
    {
      // Runs synchronously on the caller's thread; the token is not observed, so the action cannot
      // be cancelled.
      _action.Invoke(_pipeName);
      // Already-completed task; its result value carries no meaning for callers.
      return Task.FromResult(false);
    }

    #endregion
  }
}
