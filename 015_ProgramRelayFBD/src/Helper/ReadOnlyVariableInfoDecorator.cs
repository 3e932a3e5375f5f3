/*
 * Wraps a variable info and exposes it through InfoVariable, which Browsable(false) hides from
 * property grids.
 */
namespace ProgramRelayFBD.Helper
{
    internal sealed class ReadOnlyVariableInfoDecorator : VariableInfoBaseDecorator
    {
        private readonly BaseVariableInfo _variableInfo;

        public ReadOnlyVariableInfoDecorator(BaseVariableInfo variableInfo)
        {
            _variableInfo = variableInfo;
        }

        [System.ComponentModel.Browsable(false)]
        public override BaseVariableInfo InfoVariable => _variableInfo;
    }
}
