/*
 * Resolves one byte of the real-time clock variables in a generated program by counting the byte
 * number up from the variable whose template is named "RTC.second". When drawing simulation is
 * enabled, it also seeds that variable with the matching part of the simulated current date and
 * time.
 */
using System;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.Helper
{
    internal sealed class ClockVariableGetter : BaseVariableGetter
    {
        private readonly int _byteNumber;

        public ClockVariableGetter(string byteNumber, BaseVariableInfo variableDescriptor)
            : base(variableDescriptor)
        {
            // The byte number arrives as text, and int.Parse throws on non-numeric input, so a bad
            // value fails here rather than at lookup.
            _byteNumber = int.Parse(byteNumber);
        }

        internal override BaseVariable GetVariable(ProgramCode program, IServiceProvider serviceProvider)
        {
            var variables = program.Generator.GetVariables().ToList();

            // Clock variables are taken as consecutive by Id, so byte 0 is RTC.second itself and
            // byte 2 is the Id two above it; each First throws InvalidOperationException when
            // nothing matches.
            int secondVariableId = variables.First(item => String.Equals(item.Template.Name, "RTC.second", StringComparison.Ordinal)).Id;

            var variable = variables.First(item => item.Id == secondVariableId + _byteNumber);

            // A simulation value is written only when the service is registered and enabled;
            // otherwise the variable is returned untouched.
            var drawingService = (DrawingSimulationService?)serviceProvider.GetService(typeof(DrawingSimulationService));

            if (drawingService != null && drawingService.Enabled)
            {
                variable.SetSimulationValue(GetValueFromDateTime(drawingService.GetCurrentDateTime(), _byteNumber));
            }

            return variable;

            static int GetValueFromDateTime(DateTime dateTime, int byteNumber)
            {
                // Byte 3 has no case, so it falls to the default and throws NotSupportedException,
                // as does any value above 6.
                switch (byteNumber)
                {
                    case 0:
                        return dateTime.Second;
                    case 1:
                        return dateTime.Minute;
                    case 2:
                        return dateTime.Hour;
                    case 4:
                        return dateTime.Day;
                    case 5:
                        return dateTime.Month;
                    case 6:
                    {
                        // Keeps the last two digits of the year: 1987 becomes "7891" reversed,
                        // taking two gives "78", reversing back gives "87", and Convert yields 87.
                        var result = string.Concat(Enumerable.Reverse(dateTime.Year.ToString().ToCharArray()).Take(2).Reverse());
                        return Convert.ToInt32(result);
                    }

                    default:
                        throw new NotSupportedException();
                }
            }
        }
    }
}
