/*
 * An element that, when built, emits a load of the variable bound to one port of a reference
 * element. It looks the port up by unique id on each call and takes the variable index from the
 * port's state. If the program has no variable at that index yet, it creates a scalar or array
 * device variable. Its output count follows the port's line type, and analysis follows only the
 * reference element.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using Simulator;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST
{
    internal class ElementThatLoadFromPortVariable : Element
    {
        private readonly Guid _portUId;

        public Element NextElement { get; }

        #region Construct
        /// <summary>
        /// Leaves NextElement null and the port id unset; the build and output-count methods
        /// dereference NextElement, so they need the other constructor.
        /// </summary>
        public ElementThatLoadFromPortVariable()
        {
        }

        public ElementThatLoadFromPortVariable(Element referenceElement, Guid portUId)
        {
            if (portUId == default)
                throw new ArgumentOutOfRangeException(nameof(portUId));

            NextElement = referenceElement ?? throw new ArgumentNullException(nameof(referenceElement));
            _portUId = portUId;
        }
        #endregion

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            PortConnection port = (PortConnection)NextElement.Ports.GetChildFromUniqueId(_portUId);
            // A port with no state has no variable to load, and the build fails with a
            // CompilerException.
            int variableIndex = (port.PortState ?? throw new CompilerException()).LoadingVariable.IndexVariable;

            BaseVariable CreateDeviceVariable(PortDataType portDataType)
            {
                return portDataType is ArrayPortDataType arrayPortDataType
                    ? program.CreateArrayVariable(variableIndex, arrayPortDataType.ArrayType)
                    : program.CreateVariable(variableIndex, portDataType.DataType);
            }

            BaseVariable variable = program.GetVariable(variableIndex) ?? CreateDeviceVariable(port.TypeLine);

            program.AddVariableBlockToCode(variable.Id, FB.LK_D);
            Methods.Blocks[FB.LK_D](program, variable);
        }

        protected override int GetOutputCount()
        {
            // An array line gives as many outputs as ArrayType.GetLength() returns; any other line
            // gives 1.
            return ((PortConnection)NextElement.Ports.GetChildFromUniqueId(_portUId)).TypeLine
                is ArrayPortDataType arrayPortDataType
                ? arrayPortDataType.ArrayType.GetLength()
                : 1;
        }

        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection outputPort)
        {
            yield return NextElement;
        }

        public override string ToString()
        {
            return $"{nameof(ElementThatLoadFromPortVariable)} [NextElement={NextElement}]";
        }
    }
}
