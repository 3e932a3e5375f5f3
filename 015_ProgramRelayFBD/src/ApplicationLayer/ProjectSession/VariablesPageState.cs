/*
 * Records the selected variable, by Guid, for the page named by PageId.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    public class VariablesPageState
    {
        public string PageId { get; set; }
        public Guid SelectedVariableId { get; set; }
    }
}
