/*
 * Resolves a numbered relay output to the program's variable for it, applies the declared type to
 * it and reports its global index with 0 as the first part.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    internal sealed class OutputVariableInfo : BaseOutputVariableInfo
    {
        private readonly RedefineInputOutputVariableTypeService _redefineService;

        internal OutputVariableInfo(int outputIndex)
            : base(outputIndex)
        {
            _redefineService = new RedefineInputOutputVariableTypeService();
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            var variable = program.Generator.GetVariable(program.GetOutput(OutputNumber));

            // An output with no generated variable stops resolution with
            // ProgrammableRelayException rather than returning null.
            if (variable == null)
            {
                throw new ProgrammableRelayException();
            }
            _redefineService.Redefine(TypeVariable, variable);

            return variable;
        }

        public override GlobalVariableIndex GetGlobalVariableIndex()
        {
            return new GlobalVariableIndex(0, OutputNumber);
        }
    }
}
