using System;
using System.Windows.Forms;

using ProgramRelayFBD.ToolsEx;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Класс для работы с параметром, который автоматически обрабатывает события связанные с вводом данных
    /// </summary>
    internal sealed class ParameterViewAuto : ParameterViewModel, IDisposable
    {
        #region Private
        private bool disposed;
        #endregion

        #region Constructor
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="editBox">поле для ввода</param>
        /// <param name="description">имя параметра</param>
        /// <param name="value">значение параметра</param>
        /// <param name="minValue">минимальное значение параметра</param>
        /// <param name="maxValue">максимальное значение параметра</param>
        public ParameterViewAuto(TextBox editBox, string description, object value, object minValue, object maxValue)
            : base(editBox, description, value, minValue, maxValue)
        {
            // The Validating handler stays attached until Dispose is called.
            editBox.Validating += new System.ComponentModel.CancelEventHandler(editBox_Validating);
        }


        /// <summary>
        /// Конструктор с отсутствием данных по минимальному и максимальному значению
        /// </summary>
        /// <param name="editBox">поле для ввода</param>
        /// <param name="description">имя параметра</param>
        /// <param name="value">значение параметра</param>
        public ParameterViewAuto(TextBox editBox, string description, object value)
            : this(editBox, description, value, null, null)
        { }
        #endregion

        #region private Methods
        /// <summary>
        /// Обработка события проверки введённых данных
        /// </summary>
        /// <param name="sender">объект, отправивший уведомлении</param>
        /// <param name="e">аргументы события</param>
        private void editBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps focus in the field, so the user cannot leave it while the value
            // fails validation.
            if (!Validate())
                e.Cancel = true;
        }

        #endregion

        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing; the disposing flag is ignored because only the
            // event subscription is released.
            if (!disposed)
            {
                // A new delegate for the same method and instance equals the one added, so the
                // handler is really removed.
                editBox.Validating -= new System.ComponentModel.CancelEventHandler(editBox_Validating);
                disposed = true;
            }
        }

        /// <summary>
        /// Отписка от событий поля ввода.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
