namespace ProgramRelayFBD
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    public interface IProgrammingView : IDisposable
    {
        #region Свойства

        Form Window { get; }


        /// <summary>
        /// Token the dialog exposes so the programming work can observe cancellation requested from
        /// the window.
        /// </summary>
        CancellationToken CancellationToken { get; }


        #endregion

        #region Методы

        DialogResult ShowDialog(IWin32Window owner);

        void SetMaximumProgress(int value);

        /// <summary>
        /// Value should stay within the maximum set beforehand.
        /// </summary>
        void SetProgressValue(int value, string message);

        /// <summary>
        /// Value without a step message; a negative value leaves the progress where it is.
        /// </summary>
        void SetProgressValue(int value);

        /// <summary>
        /// The rest of the work has no known length (the device reboots and is waited for): the
        /// progress stops showing a value and the work can no longer be cancelled.
        /// </summary>
        void StartMarqueeProgress();

        /// <summary>
        /// Closes the window with the given result.
        /// </summary>
        void Close(DialogResult result);

        /// <summary>
        /// The handler runs when the window has loaded.
        /// </summary>
        void SubscribeToLoadEvent(EventHandler loadEventHandler);

        #endregion
    }
}
