/*
 * Resolves a numbered relay input to the program's variable for it and reports its global index
 * with 0 as the first part.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    internal sealed class InputVariableInfo : BaseInputVariableInfo
    {
        private readonly RedefineInputOutputVariableTypeService _redefineService;

        internal InputVariableInfo(int indexInput)
            : base(indexInput)
        {
            _redefineService = new RedefineInputOutputVariableTypeService();
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // The declared TypeVariable is applied to the fetched variable on each call, so the
            // program variable follows the descriptor's type.
            var variable = program.Generator.GetVariable(program.GetInput(InputNumber));
            _redefineService.Redefine(TypeVariable, variable);

            return variable;
        }

        public override GlobalVariableIndex GetGlobalVariableIndex()
        {
            return new GlobalVariableIndex(0, InputNumber);
        }
    }
}
