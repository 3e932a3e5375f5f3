/*
 * Commits a raw byte value entered on the scheme to a program variable's simulation. Execute
 * resolves the variable, sets the bytes on it, and, when the descriptor is an array element, calls
 * the base helper so the parent array's simulated value picks up the new element value. Both
 * Execute and Cancel release the frozen state of the scheme element.
 */
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    internal sealed class SchemeVariableValueCommitCommand : BaseVariableValueCommitCommand
    {
        private readonly byte[] _newValue;
        private readonly IVariableDescriptor _variableInfo;
        private readonly ISelectionStyleableElement _selectableElement;

        protected override IVariableDescriptor VariableInfo
        {
            get { return _variableInfo; }
        }

        /// <summary>
        /// Инициализация.
        /// </summary>
        /// <param name="newValue">Новое значение.</param>
        /// <param name="variableInfo">Переменная, значение которой задано на схеме.</param>
        /// <param name="selectableElement">Элемент схемы с разместившим задание значения переменной.</param>
        /// <exception cref="ArgumentNullException">Переменная <paramref name="variableInfo"/> не может быть пустой.</exception>
        public SchemeVariableValueCommitCommand(IEnumerable<byte> newValue, IVariableDescriptor variableInfo, ISelectionStyleableElement selectableElement)
        {
            // The bytes are copied at construction, so later changes to the source sequence do not
            // reach the command. A null sequence throws ArgumentNullException from ToArray.
            _newValue = newValue.ToArray();
            _variableInfo = variableInfo ?? throw new ArgumentNullException(nameof(variableInfo));
            _selectableElement = selectableElement;
        }

        public override void Execute(ProgramCode program)
        {
            IRealVariable realVariable = _variableInfo.GetVariable(program);

            // An unresolved variable throws InvalidOperationException, whereas the watch list
            // command returns silently in the same case.
            if (realVariable == null)
            {
                throw new InvalidOperationException(Resources.VariableNotFound);
            }

            realVariable.SetSimulationValue(_newValue);

            // The element's value must be set before the helper runs, because the helper reads the
            // parent slot's value from the element's simulator.
            if (_variableInfo is IArrayElementVariableInfo elementVariable)
            {
                BaseVariableValueCommitCommand.UpdateArraySimulationValue(elementVariable, realVariable, program);
            }

            _selectableElement.DefreezeState();
        }

        public override void Cancel()
        {
            _selectableElement.DefreezeState();
        }
    }
}
