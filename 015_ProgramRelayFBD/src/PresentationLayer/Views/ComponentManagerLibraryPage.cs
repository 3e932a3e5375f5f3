/*
 * Adds the local library's actions to the shared component manager page. The presenter receives
 * callbacks that open file and folder dialogs on this page whenever it asks for paths.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Вкладка локальной библиотеки: отмеченные компоненты загружаются в проект, удаляются или
    /// выгружаются в папку; компоненты добавляются из файлов.
    /// </summary>
    public sealed class ComponentManagerLibraryPage : ComponentManagerPage<ComponentMetaDataBase>
    {
        private readonly ComponentLibraryPresenter _presenter;

        public ComponentManagerLibraryPage(ComponentLibraryPresenter presenter, DataGridViewColumnHeaderCell headerCell,
            ComponentDataGridBehaviour behaviour)
            : base(presenter, headerCell, behaviour)
        {
            _presenter = presenter;
            Name = "Локальная библиотека";
            // The panel lays buttons out right to left, so this first button ends up rightmost and
            // "Загрузить в проект" leftmost.
            AddButton("Экспорт", async () => await _presenter.ExportComponents(SelectFolder));
            AddButton("Импорт", async () => await _presenter.ImportComponents(SelectFiles));
            AddButton("Удалить", _presenter.RemoveSelectedComponents);
            AddButton("Загрузить в проект", async () => await _presenter.LoadSelectedComponentsToProject());
        }

        /// <summary>
        /// With no current row, no minimal version is looked up and null is passed instead.
        /// </summary>
        protected override void OnSelectedComponentChanged(ComponentMetaDataBase component) =>
            _presenter.FireMetaDataSelectionChanged(component, null,
                component == null ? null : _presenter.SelectMinRequiredVersionBy(component));

        private string[] SelectFiles()
        {
            using var dialog = new OpenFileDialog { Multiselect = true };
            // A cancelled dialog gives an empty list of files, while SelectFolder gives null.
            return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileNames : new string[0];
        }

        private string SelectFolder()
        {
            using var dialog = new FolderBrowserDialog();
            return dialog.ShowDialog(this) == DialogResult.OK ? dialog.SelectedPath : null;
        }
    }
}
