using Nevron.Diagram.WinForm;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.Messages.Events;
using Platform.Messages.Events;
using ProgramRelayFBD.ApplicationLayer.Common;
using ProgramRelayFBD.InfrastructureLayer.MessageBus;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.SharedKernel.OnlineDebugging.Events;
using ProgramRelayFbd.Messages;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    /// <summary>
    /// Режим онлайн-отладки
    /// </summary>
    internal sealed class OnlineDebuggingMainFormState : BaseMainFormState
    {
        /// <summary>
        /// Снимок справочного окна элементов и окна открытых схем
        /// </summary>
        private readonly DockManagerTabSnapshot _dockManagerSnapshot;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="dockManagerSnapshot">Снимок справочного окна элементов и окна открытых схем</param>
        public OnlineDebuggingMainFormState(DockManagerTabSnapshot dockManagerSnapshot)
        {
            _dockManagerSnapshot = dockManagerSnapshot;
        }

        #region Реализации по умолчанию

        /// <summary>
        /// Событие отключения режима онлайн-отладки
        /// </summary>
        /// <param name="form"><see cref="IFormView"/>, в котором происходит это событие</param>
        internal override void HandleDisableOnlineDebugMode(IFormView form)
        {
            // Docked tabs are restored from the snapshot taken on entry before the state changes,
            // so the default state starts with the pre-debug layout.
            _dockManagerSnapshot.RestoreTabs(form);
            _dockManagerSnapshot.RestoreDuplicateView(form);
            // The state changes only after the layout is restored. After this, debug-mode handlers
            // no longer receive events.
            form.Presenter.ChangeMainFormState(DefaultMainFormState.Instance);
            // The variables panel gets its editing context menu back once debugging ends.
            form.Presenter.VariablesPanelPresenter.ChangeContextMenuToolState(EditVariableListContextMenuToolState.Instance);
            ((IObjectPropertyView)form).SelectElement(form.GetActiveView() as ISelectableElement);
            // Tabs are unlocked last, after the state and the selection are back to editing.
            form.ShowAllTabsAsUnlocked();
        }

        #endregion

    }
}
