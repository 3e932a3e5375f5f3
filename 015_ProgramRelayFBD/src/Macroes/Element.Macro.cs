/*
 * Adds two things to every block: a walk up its parent chain that yields only the enclosing macro
 * blocks, and a default context menu that subclasses can override.
 */
using System.Collections.Generic;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Макросы, в которые вложен блок, от ближнего к макросу основной схемы.
        /// </summary>
        public IEnumerable<ElementMacro> GetParentElementsToRoot()
        {
            // Parents that are not macro blocks are skipped, but the walk continues through them.
            // A block with no parent yields nothing.
            for (var parent = _parent; parent != null; parent = parent.Parent)
            {
                if (parent is ElementMacro elementMacro)
                    yield return elementMacro;
            }
        }

        /// <summary>
        /// Команды контекстного меню блока.
        /// </summary>
        public virtual IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Copy always comes before delete; overrides replace or extend this pair.
            yield return contextMenuCommandFactory.CreateCopyCommand();
            yield return contextMenuCommandFactory.CreateDeleteCommand();
        }
    }
}
