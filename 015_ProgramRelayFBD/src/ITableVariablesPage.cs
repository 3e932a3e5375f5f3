/*
 * Contract for a disposable page that shows variables in a DataGridView, raises events for Enter,
 * variable removal and context-menu display, and answers close, OK and error-state queries.
 */
namespace ProgramRelayFBD
{
    using System;
    using System.Windows.Forms;

    using Nevron.UI.WinForm.Controls;

    using Jalmenex.General;
    using Jalmenex.ProgrammableRelay;

    public interface ITableVariablesPage: IDisposable
    {
        event EventHandler EnterPressed;
        /// <summary>
        /// Both variable events carry an IVariableDescriptor in ActionEventArgs.
        /// </summary>
        event EventHandler<ActionEventArgs<IVariableDescriptor>> VariableRemoving;
        event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow;

        bool ContainsVariable(BaseVariableInfo variableInfo);

        VariableInfoBaseDecorator SelectedVariableDecorator { get; }

        NCommand[] GetContextMenuCommands();

        string GetTitleOwnerWindow();

        string GetTabTitle();

        DataGridView GetDataGrid();

        bool OnClosing();



        bool OnOk();

        bool IsErrorsExists();
    }
}
