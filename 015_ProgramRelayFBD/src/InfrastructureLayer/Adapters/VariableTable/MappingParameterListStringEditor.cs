/*
 * Drop-down editor for the enum-values list. It opens a list editor control over the view-model's
 * current pairs and blocks until the drop-down closes. It then replaces the list with the
 * non-empty rows as (number, value) pairs and refreshes the owning property grid so the
 * converter's sub-properties are rebuilt. The code-page validation service comes from the
 * extension-panel presenter and is passed to the list presenter.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using ApplicationLayer.Services;

    internal sealed class MappingParameterListStringEditor : UITypeEditor
    {
        private readonly NetworkVariableExtensionPanelPresenter _extensionPanelPresenter;

        public MappingParameterListStringEditor(NetworkVariableExtensionPanelPresenter presenter)
        {
            _extensionPanelPresenter = presenter;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Each required piece is checked in turn, and a missing one throws
            // InvalidOperationException.
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService
                          ?? throw new InvalidOperationException();
            var mappingParameterViewModel = context?.Instance as MappingParameterViewModel
                        ?? throw new InvalidOperationException();
            var validateTextByCodePageService = (IValidateTextByCodePageService)_extensionPanelPresenter.GetService(
                                                    typeof(IValidateTextByCodePageService))
                                                ?? throw new InvalidOperationException();
            // Disposed at the end of the method, after its data has been read.
            using var editor =
                new ListStringEditorView(new ListStringEditorPresenter(mappingParameterViewModel.EnumValues, validateTextByCodePageService));
            // Blocks until the user closes the drop-down.
            service.DropDownControl(editor);
            // The list is replaced even when nothing changed. Numbers parse as ushort because the
            // presenter only writes decimal positions below 65536.
            mappingParameterViewModel.EnumValues = editor.GetData()
                .Cast<ListStringItemViewModel>()
                .Select(lsivm => (ushort.Parse(lsivm.Number), lsivm.Value))
                .ToList();

            RefreshPropertyGrid(context);

            return mappingParameterViewModel.EnumValues;
        }

        // Обновляем PropertyGrid для дальнейшего корректного отображения списка перечисляемых состояний на размещение.
        private static void RefreshPropertyGrid(ITypeDescriptorContext context)
        {
            // The context interface exposes no grid, so the public OwnerGrid property is read by
            // reflection. A missing property or a non-grid value throws.
            var propertyInfo = context.GetType().GetProperty("OwnerGrid", BindingFlags.Instance | BindingFlags.Public)
                               ?? throw new InvalidOperationException();

            (propertyInfo.GetValue(context) as PropertyGrid ?? throw new InvalidOperationException()).Refresh();
        }

        /// <summary>
        /// Shows a drop-down arrow in the grid cell instead of a modal dialog.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
