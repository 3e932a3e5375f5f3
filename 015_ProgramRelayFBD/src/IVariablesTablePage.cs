/*
 * A variables table page: its metatype, mode, variables, selected decorator, title and id. It
 * raises events for Enter, reinitialization, selection change and context-menu display, and offers
 * copying a variable by id with the new id through out. It also returns the page's config, state,
 * grid and context commands, and answers the close, OK, activation, error and type-change checks.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
namespace ProgramRelayFBD
{
    public interface IVariablesTablePage : IDisposable
    {
        bool IsInitialized { get; set; }
        VariableMetaType VariableMetaType { get; }
        VariablePageMode PageMode { get; }
        event EventHandler EnterPressed;
        event EventHandler VariablesTableReinitialized;
        event EventHandler SelectedVariableChanged;
        event EventHandler<ActionEventArgs<Jalmenex.ProgrammableRelay.IVariableDescriptor>> ContextMenuShow;
        IEnumerable<BaseVariableInfo> PageVariables { get; }
        VariableInfoBaseDecorator SelectedVariableDecorator { get; }
        string Title { get; }
        string PageId { get; }
        bool IsOkButtonEnabled { get; }
        void SetCurrentVariable(BaseVariableInfo variableInfo);
        bool TryCopyVariable(Guid sourceVariableInfoUId, out Guid copyVariableId);
        bool ContainsVariable(Guid variableInfoUId);
        NCommand[] GetContextMenuCommands();
        VariablesPageConfig GetCurrentPageConfig();
        VariablesPageState GetCurrentPageState();
        string GetTitleOwnerWindow();
        DataGridView GetDataGrid();
        bool OnClosing();
        bool OnOk();
        void OnActivated();
        bool HasErrors();
        bool CanChangeVariableType();
    }
}
