/*
 * Lets the user pick a simulation variable from the current document, starting from the given
 * current variable and passing a resource string and the table pages factory to the shared
 * selection service.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Properties;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation
{
    internal class SelectSimulationVariableService : ISelectSimulationVariableService
    {
        private readonly ISelectVariableService _selectVariableService;
        private readonly ITablePagesFactory _tablePagesFactory;

        public SelectSimulationVariableService(
            ISelectVariableService selectVariableService,
            ITablePagesFactory tablePagesFactory)
        {
            _selectVariableService = selectVariableService;
            _tablePagesFactory = tablePagesFactory;
        }

        public BaseVariableInfo SelectVariable(BaseVariableInfo currentVariable)
        {
            // An exception of any type from the selection is swallowed and reported as
            // EmptyVariableInfo.Instance, so callers always get a variable object back.
            try
            {
                return _selectVariableService.SelectVariableFromCurrentDocument(
                    currentVariable,
                    Resources.String419, null, _tablePagesFactory).InfoVariable;
            }
            catch
            {
                return EmptyVariableInfo.Instance;
            }
        }
    } 
}
