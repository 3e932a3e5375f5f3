/*
 * Creates the variable table pages for a drawing document.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ITablePagesFactory
    {
        IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing);
    }
}
