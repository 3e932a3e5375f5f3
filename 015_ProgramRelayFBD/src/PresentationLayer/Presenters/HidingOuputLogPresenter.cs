/*
 * Collects success and error lines from component manager operations into a bindable list, and
 * publishes progress state for a bound view. LogVisible is computed from the list's count, so each
 * method that changes the list raises its change notice by hand. Without that notice the view
 * would not learn when the log appears or disappears.
 */
using System.ComponentModel;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    /// <summary>
    /// Журнал результатов операций менеджера компонентов со строкой прогресса; журнал скрыт,
    /// пока в нем нет сообщений.
    /// </summary>
    public sealed class HidingOuputLogPresenter : MVP.BaseViewModel, IMessageLog
    {
        private bool _progressVisible;
        private int _progressValue;
        private string _progressText = string.Empty;

        /// <summary>
        /// A BindingList, so a bound grid sees each added row and each clear on its own; only
        /// LogVisible needs the extra notice.
        /// </summary>
        public BindingList<LogMessage> Messages { get; } = new BindingList<LogMessage>();

        /// <summary>
        /// False on an empty list, for example right after ClearMessages.
        /// </summary>
        public bool LogVisible => Messages.Count > 0;

        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                OnPropertyChanged();
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged();
            }
        }

        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                _progressText = value;
                OnPropertyChanged();
            }
        }

        public void ClearMessages()
        {
            Messages.Clear();
            OnPropertyChanged(nameof(LogVisible));
        }

        /// <summary>
        /// Errors and successes differ only in IsError, the flag that tells the two kinds apart in
        /// the list.
        /// </summary>
        public void AddError(string message)
        {
            Add(new LogMessage(message, true));
        }

        public void AddSuccess(string message)
        {
            Add(new LogMessage(message, false));
        }

        private void Add(LogMessage message)
        {
            Messages.Add(message);
            OnPropertyChanged(nameof(LogVisible));
        }

        /// <summary>
        /// Строка журнала.
        /// </summary>
        public sealed class LogMessage
        {
            public LogMessage(string text, bool isError)
            {
                Text = text;
                IsError = isError;
            }

            public string Text { get; }

            public bool IsError { get; }
        }
    }
}
