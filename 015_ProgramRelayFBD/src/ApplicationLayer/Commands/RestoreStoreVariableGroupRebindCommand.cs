using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    /// <summary>
    /// Восстанавливает группу переменных назначения Store при изменении состава группы при разрезании рёбер.
    /// </summary>
    internal sealed class RestoreStoreVariableGroupRebindCommand : IHistoryCommand
    {
        /// <summary>
        /// Документ, в котором расположены группы переменных назначения.
        /// </summary>
        private readonly DrawingDocument _drawingDocument;

        /// <summary>
        /// Сервис, позволяющий обновлять привязки групп переменных Store.
        /// </summary>
        private readonly StoreVariableRebindService _storeVariableRebindService;

        /// <summary>
        /// Состояния, которые заменит команда при выполнении.
        /// </summary>
        private readonly IReadOnlyCollection<StoreVariableRebindGroupSnapshot> _previousSnapshots;

        /// <summary>
        /// Состояния, которые команда вернёт при отмене выполнения.
        /// </summary>
        private readonly IReadOnlyCollection<StoreVariableRebindGroupSnapshot> _currentSnapshots;

        /// <summary>
        /// Инициализирует объект команды по сохранённым состояниям.
        /// </summary>
        /// <param name="drawingDocument">Документ, в котором расположены группы переменных назначения.</param>
        /// <param name="storeVariableRebindService">Сервис, позволяющий обновлять привязки групп переменных Store.</param>
        /// <param name="previousSnapshots">Состояния, которые заменит команда при выполнении.</param>
        /// <param name="currentSnapshots">Состояния, которые команда вернёт при отмене выполнения.</param>
        public RestoreStoreVariableGroupRebindCommand(DrawingDocument drawingDocument,
            StoreVariableRebindService storeVariableRebindService,
            IEnumerable<StoreVariableRebindGroupSnapshot> previousSnapshots,
            IEnumerable<StoreVariableRebindGroupSnapshot> currentSnapshots)
        {
            // Both snapshot sets are copied to arrays, so later changes to the source collections
            // do not alter what undo and redo apply.
            _drawingDocument = drawingDocument ?? throw new ArgumentNullException(nameof(drawingDocument));
            _storeVariableRebindService = storeVariableRebindService ?? throw new ArgumentNullException(nameof(storeVariableRebindService));
            _previousSnapshots = previousSnapshots?.ToArray() ?? throw new ArgumentNullException(nameof(previousSnapshots));
            _currentSnapshots = currentSnapshots?.ToArray() ?? throw new ArgumentNullException(nameof(currentSnapshots));
        }

        /// <summary>
        /// Выполняет шаг истории команд.
        /// </summary>
        /// <returns>Успех выполнения операции.</returns>
        public bool Execute()
        {
            // Redo clears the groups in the previous state and then applies the current state.
            ReplaceSnapshotsWithSchemeUpdating(_previousSnapshots, _currentSnapshots);

            return true;
        }

        /// <summary>
        /// Отменяет шаг истории команд.
        /// </summary>
        /// <returns>Успех выполнения операции.</returns>
        public bool UnExecute()
        {
            // Undo is the mirror of redo: it clears the groups in the current state and restores
            // the previous one.
            ReplaceSnapshotsWithSchemeUpdating(_currentSnapshots, _previousSnapshots);

            return true;
        }

        /// <summary>
        /// Удаляет привязки ссылок на переменные с <paramref name="snapshotsToClear"/> и восстанавливает <paramref name="snapshotsToRestore"/> в единой транзакции обновления схемы.
        /// </summary>
        /// <param name="snapshotsToClear">Привязки переменных которых требуется очистить.</param>
        /// <param name="snapshotsToRestore">Привязки переменных которых требуется восстановить.</param>
        private void ReplaceSnapshotsWithSchemeUpdating(IEnumerable<StoreVariableRebindGroupSnapshot> snapshotsToClear, IEnumerable<StoreVariableRebindGroupSnapshot> snapshotsToRestore)
        {
            // Both sequences are materialised before the update begins, so deferred enumeration
            // does not run while the scheme is changing.
            var clearedSnapshots = snapshotsToClear.ToArray();
            var snapshots = snapshotsToRestore.ToArray();

            // Batches all clear and restore changes into one document update. EndUpdate runs in
            // finally so the document is never left inside an update.
            _drawingDocument.BeginUpdate();

            try
            {
                ReplaceSnapshots(clearedSnapshots, snapshots);
            }
            finally
            {
                _drawingDocument.EndUpdate();
            }

            // Views are refreshed only after EndUpdate has closed the batch. An exception skips
            // the refresh.
            _drawingDocument.RefreshAllViews();
        }

        /// <summary>
        /// Удаляет привязки ссылок на переменные с <paramref name="snapshotsToClear"/> и восстанавливает <paramref name="snapshotsToRestore"/>.
        /// </summary>
        /// <param name="snapshotsToClear">Привязки переменных которых требуется очистить.</param>
        /// <param name="snapshotsToRestore">Привязки переменных которых требуется восстановить.</param>
        private void ReplaceSnapshots(IEnumerable<StoreVariableRebindGroupSnapshot> snapshotsToClear, IEnumerable<StoreVariableRebindGroupSnapshot> snapshotsToRestore)
        {
            // All clearing runs before any restoring, so a group present in both sets ends up in
            // its restored state rather than cleared.
            foreach (var snapshot in snapshotsToClear)
            {
                _storeVariableRebindService.ClearStoreVariableRebindGroup(snapshot.GroupVariableInfo);
            }

            foreach (var snapshot in snapshotsToRestore)
            {
                _storeVariableRebindService.RestoreStoreVariableRebindGroup(snapshot);
            }
        }
    }
}
