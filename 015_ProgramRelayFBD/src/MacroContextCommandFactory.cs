/*
 * Supplies context-menu commands for a macro drawing: adding an input or output on the document,
 * and removing an element. Each command does its work in its Click handler and then refreshes the
 * views and marks the macro modified. Removal is refused while any of the element's ports is
 * connected, or when the element is the last of its type on the active layer.
 */
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ExternalInterfaces.Properties;

namespace ProgramRelayFBD
{
    public sealed class MacroContextCommandFactory
    {
        /// <summary>
        /// The iterator is lazy, so commands are created only as the caller enumerates them, and
        /// each lambda captures the document that was passed in.
        /// </summary>
        internal static IEnumerable<NCommand> GetDocumentContextCommands(NDrawingDocument document)
        {
            var command = new NCommand(new NCommandProperties { Text = Properties.Resources.MacroAddInput });
            command.Click +=
                (a, b) => OnAddElementCmdClick(document, true);

            // BeginGroup on the first command starts a new group in the menu.
            command.Properties.BeginGroup = true;
            command.Properties.ImageInfo.Image = Properties.Resources.AddInput_16;
            yield return command;

            command = new NCommand(new NCommandProperties { Text = Properties.Resources.MacroAddOutput });
            command.Properties.ImageInfo.Image = Properties.Resources.AddOutput_16;
            command.Click +=
                (a, b) => OnAddElementCmdClick(document, false);
            yield return command;
        }

        internal static IEnumerable<NCommand> GetElementContextCommands(Element element)
        {
            var command = new NCommand(new NCommandProperties { Text = Resources.Remove });
            command.Properties.ImageInfo.Image = Resources.Delete_16;
            command.Click += (a, b) => OnRemoveElementCmdClick(element);
            yield return command;
        }

        private static void OnRemoveElementCmdClick(Element element)
        {
            // A connected element is never removed, and the user only sees a warning.
            if (element.IsPortConnectedAtLeastOne())
            {
                MessageBoxEx.Show(Properties.Resources.String198, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, System.Windows.Forms.Form.ActiveForm);
                return;
            }

            var document = (NDrawingDocument)element.Document;

            var type = element.GetType();
            // Any element type other than MacroInput gets the output error message.
            var storageErrorMessage = type == typeof(Macroes.MacroInput) ? Properties.Resources.MacroInputRemoveError : Properties.Resources.MacroOutputRemoveError;
            // Children of this element's type on the active layer are counted. At one or fewer,
            // removal is refused, and the message is formatted with 1.
            if (document.ActiveLayer.Children(new NInstanceOfTypeFilter(type)).Count <= 1)
            {
                MessageBoxEx.Show(string.Format(storageErrorMessage, 1), Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, System.Windows.Forms.Form.ActiveForm);
                return;
            }

            var list = new NNodeList(new[] { element });
            var abilitiesChange = new NBatchAction(document, list);
            // Protection is lowered to none before the delete batch, so the element's own
            // abilities do not block the deletion.
            abilitiesChange.ChangeProtection(NAbilities.None, false);

            var batch = new NBatchDelete(document, new NNodeList(list));
            // If deletion is refused or fails, the method returns before resizing, so the document
            // is not marked modified.
            if (!batch.CanDelete(false) || !batch.Delete(false).Succeeded)
                return;

            document.SizeToContent(new NSizeF(20, 100), new NMargins(0));
            document.SmartRefreshAllViews();
            ((Macroes.Macro)document).SetModifiedDocument();
        }

        private static void OnAddElementCmdClick(NDrawingDocument document, bool addInput)
        {
            try
            {
                InputsOutputsMacroFactory.AddInputOutput(document, addInput);
                document.SmartRefreshAllViews();
                ((Macroes.Macro)document).SetModifiedDocument();
            }
            catch (System.InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, System.Windows.Forms.Form.ActiveForm);
            }
        }
    }
}
