/*
 * Contract for the variables watch view model: it exposes the watched variable list, adds a new
 * entry, and classifies grid cells.
 */
using System.Windows.Forms;

using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.Presenters.Items;

namespace ProgramRelayFBD.Presenters
{
    internal interface IVariablesWatchViewModel
    {
        ProgramRelayFBD.SourceList<VariableViewModel> SourceVariables { get; }
        
        void AddNewVariableViewModel();

        bool IsVariableDescriptorCell(DataGridViewCell cell);
    }
}
