using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// The menu of a variable of the panel while schemes are edited: it opens the variable in the
    /// variables table.
    /// </summary>
    public sealed class EditVariableListContextMenuToolState : IVariableListContextMenuToolState
    {
        public static EditVariableListContextMenuToolState Instance { get; } = new EditVariableListContextMenuToolState();

        private EditVariableListContextMenuToolState()
        {
        }

        public IEnumerable<NCommand> GetContextCommands(BaseVariableInfo info, ISelectVariableService service)
        {
            // Each menu gets its own image list holding a single image, hence ImageIndex 0.
            var imageList = new ImageList();
            imageList.Images.Add(Resources.VariablesTable_16);

            var editCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.EditVariable,
                ImageList = imageList,
                ImageIndex = 0
            });
            // The chosen variable is not used here; changes arrive through the events of the
            // variables.
            editCommand.Click += (_, _) => service.SelectVariableFromCurrentDocument(info, string.Empty);

            yield return editCommand;
        }
    }
}
