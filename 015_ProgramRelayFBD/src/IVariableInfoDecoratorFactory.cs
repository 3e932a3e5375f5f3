/*
 * Creates a RAM variable decorator bound to a data grid, with a name-change handler.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;

namespace ProgramRelayFBD
{
    internal interface IVariableInfoDecoratorFactory
    {
        BaseRamVariableInfoDecorator CreateRamVariableDecorator(BaseVariableInfo variableInfo, NDataGridView dataGridView, EventHandler onVariableNameChanged);
    }
}
