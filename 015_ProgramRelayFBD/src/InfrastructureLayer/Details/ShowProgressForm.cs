namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    using System;
    using System.Windows.Forms;
    using ProgramRelayFBD.InfrastructureLayer.Adapters;
    using ProgramRelayFBD.Presenters;
    using ProgramRelayFBD.Views;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Определяет <see cref="IShowProgressForm"/>.
    /// </summary>
    public class ShowProgressForm : IShowProgressForm
    {
        private readonly IFormView _parentForm;
        private readonly Control _owner;

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="ShowProgressForm"/>.
        /// </summary>
        /// <param name="parentForm">Родительское окно.</param>
        /// <param name="owner">Элемент,владеющий показом формы.</param>
        public ShowProgressForm(IFormView parentForm, Control? owner = null)
        {
            _parentForm = parentForm;
            // Without an explicit owner, the progress form is owned by the parent window.
            _owner = owner ?? _parentForm.Window;
        }

        /// <summary>
        /// Открыть форму.
        /// </summary>
        /// <param name="progressViewModel">Модель представления диалога.</param>
        /// <param name="title">Заголвок диалога.</param>
        /// <param name="action">Действие, выполняемое после показа диалога.</param>
        public void Show(ProgressViewModel progressViewModel, string title, Action action)
        {
            // When the parent window is hidden, for example during start-up, the work runs with no
            // progress form.
            if (!_parentForm.Window.Visible)
            {
                action();
                return;
            }

            using var progressForm = new ProgressForm(progressViewModel)
            {
                Text = title,
                IsCancelButtonEnabled = false,
            };

            // Show is modeless so the action can run and update the view model. The using
            // declaration closes the form when the method ends, even if the action throws.
            progressForm.Show(_owner);

            action();
        }

        /// <summary>
        /// Открыть форму.
        /// </summary>
        /// <param name="progressViewModel">Модель представления диалога.</param>
        /// <param name="title">Заголвок диалога.</param>
        /// <param name="func">Функция, выполняемая после показа диалога.</param>
        public async Task Show(ProgressViewModel progressViewModel, string title, Func<Task> func)
        {
            if (!_parentForm.Window.Visible)
            {
                // WithAggregatedExceptions is applied on both paths, so callers see the same
                // exception shape whether or not the form was shown.
                await func.Invoke().WithAggregatedExceptions();
                return;
            }

            using var progressForm = new ProgressForm(progressViewModel)
            {
                Text = title,
                IsCancelButtonEnabled = false,
            };

            // The form stays open across the await and is disposed only after the task completes
            // or fails.
            progressForm.Show(_owner);

            await func.Invoke().WithAggregatedExceptions();
        }

        /// <summary>
        /// Открыть форму.
        /// </summary>
        /// <param name="progressViewModel">Модель представления диалога.</param>
        /// <param name="title">Заголвок диалога.</param>
        /// <param name="func">Функция, выполняемая после показа диалога.</param>
        public async Task<TResult> Show<TResult>(ProgressViewModel progressViewModel, string title, Func<Task<TResult>> func)
        {
            if (!_parentForm.Window.Visible)
            {
                // The result is returned unchanged on both paths; only the progress display
                // differs.
                return await func.Invoke().WithAggregatedExceptions();
            }

            using var progressForm = new ProgressForm(progressViewModel)
            {
                Text = title,
                IsCancelButtonEnabled = false,
            };

            progressForm.Show(_owner);

            return await func.Invoke().WithAggregatedExceptions();
        }
    }
}
