/*
 * Resolves a LoRa service variable in a generated program by counting the byte number up from the
 * first variable stored as MODBUS_SERVICE_LORA. While drawing simulation is enabled, it sets that
 * variable's simulated value to zero.
 */
using System;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.Helper
{
    internal sealed class ServiceLoraVariableGetter : BaseVariableGetter
    {
        private readonly int _byteNumber;

        public ServiceLoraVariableGetter(string byteNumber, BaseVariableInfo variableDescriptor)
            : base(variableDescriptor)
        {
            // int.Parse throws on non-numeric text, so a bad byte number fails at construction.
            _byteNumber = int.Parse(byteNumber);
        }

        internal override BaseVariable GetVariable(ProgramCode program, IServiceProvider serviceProvider)
        {
            var variables = program.Generator.GetVariables().ToList();

            var firstLoraVariable = variables.First(item => item.Template.StorageType == StorageType.MODBUS_SERVICE_LORA);
            // Ids are taken as consecutive from the first LoRa variable, so byte 3 is that Id plus
            // 3; First throws when either lookup finds nothing.
            var variable = variables.First(item => item.Id == firstLoraVariable.Id + _byteNumber);

            var drawingService = (DrawingSimulationService?)serviceProvider.GetService(typeof(DrawingSimulationService));

            if (drawingService != null && drawingService.Enabled)
            {
                variable.SetSimulationValue(0);
            }

            return variable;
        }
    }
}
