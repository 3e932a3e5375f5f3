/*
 * Adds text filtering on top of the base presenter. A null or empty criteria string passes a null
 * predicate to the grid behavior; otherwise an item is kept when its FilterByString(criteria)
 * returns true.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    public abstract class VariablesFilterablePresenter : VariablesBasePresenter
    {
        protected VariablesFilterablePresenter(
            DrawingDocument document,
            VariablesPageConfig pageConfig,
            ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
            : base(document, pageConfig, truncateNameToMaxLengthService)
        {
        }

        internal void FilteredVariablesByString(DataGridBaseBehavior dataGridBehavior,
            Jalmenex.ExternalInterfaces.Interfaces.IFilterable<VariableInfoBaseDecorator> source, string criteria)
        {
            if (string.IsNullOrEmpty(criteria))
            {
                dataGridBehavior.Filter(source, null);
                return;
            }

            // The lambda captures criteria and is evaluated by the grid behavior for each item of
            // source.
            dataGridBehavior.Filter(source, item => item.FilterByString(criteria));
        }
    }
}
