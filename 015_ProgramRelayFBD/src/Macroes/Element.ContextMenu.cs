using System.Collections.Generic;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Команды контекстного меню блока.
        /// </summary>
        public virtual IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            yield return contextMenuCommandFactory.CreateCopyCommand();
            yield return contextMenuCommandFactory.CreateDeleteCommand();
            yield return contextMenuCommandFactory.CreatePropertiesCommand();
        }
    }
}
