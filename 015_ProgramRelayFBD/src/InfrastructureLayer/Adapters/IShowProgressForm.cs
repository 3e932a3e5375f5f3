/*
 * Declares three overloads for running work while a progress form shows the given view model and
 * title: a synchronous action, an awaitable task, and an awaitable task returning a result.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using System;
    using System.Threading.Tasks;
    using ProgramRelayFBD.Presenters;

    /// <summary>
    /// Показывает форму прогресса на время выполнения действия.
    /// </summary>
    public interface IShowProgressForm
    {
        void Show(ProgressViewModel progressViewModel, string title, Action action);

        Task Show(ProgressViewModel progressViewModel, string title, Func<Task> func);

        Task<TResult> Show<TResult>(ProgressViewModel progressViewModel, string title, Func<Task<TResult>> func);
    }
}
