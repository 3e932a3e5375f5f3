/*
 * Store functional block, a variant of the load block that writes its single input into one
 * variable of another functional-block instance. It can be created from a title or restored from a
 * snapshot. Both paths use a director with one unnamed input port, whose type comes from the
 * stored input line when restoring and defaults to Discret otherwise. At build time it looks up
 * the referenced block's compiled instance, pushes that instance's id and emits a set-variable
 * command for the selected variable index.
 */
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using AddOn.Messages;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Функциональный блок памяти.
    /// </summary>
    [Serializable]
    public sealed class ElementStoreFB : ElementLoadFB
    {
        /// <summary>
        /// Yields nothing, so compile analysis follows no linked elements from this block.
        /// </summary>
        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection port)
        {
            yield break;
        }

        /// <summary>
        /// Конструктор для сериализации.
        /// </summary>
        public ElementStoreFB()
        { }

        private ElementStoreFB(string title) : base(title, CreateDirector(), FB.Store)
        {
            descriptor = Resources.String97;
            property = new PropertyElementLoadFB(this);
        }

        /// <summary>
        /// Single requires exactly one input port in the snapshot; its line type becomes the input
        /// port type.
        /// </summary>
        private ElementStoreFB(ElementLoadFbSnapshot snapshot) : base(snapshot, CreateDirector(snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input).TypeLine.DataType))
        { }

        private static ElementBaseDirector CreateDirector(VariableType inputPortType = VariableType.Discret)
        {
            return new SimpleFunctionsDirector(Factories.ElementBuilder.Instance, new[] { new Factories.ElementBuilders.InputDescription(string.Empty, inputPortType) });
        }

        internal static ElementStoreFB Create(string title)
        {
            var result = new ElementStoreFB(title);
            result.Initialize();

            return result;
        }

        internal static ElementStoreFB FromSnapshot(ElementLoadFbSnapshot snapshot)
        {
            var result = new ElementStoreFB(snapshot);
            result.InitializeBySnapshot(snapshot.ElementSnapshot);

            return result;
        }

        /// <summary>
        /// Значение входа записывается в переменную связанного функционального блока с номером
        /// IndexVariable; блок должен быть построен раньше. Моделирование пишет в переменную сразу,
        /// поэтому номер экземпляра блока есть только в коде.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var storeProperty = (PropertyElementLoadFB)property;
            var block = storeProperty.ReferenceToElement;
            // Three cases stop compilation with an error pointing at this element: no referenced
            // block, a negative variable index, or a referenced block that has not yet been built
            // into ListBlockInstance.
            if (block == null || storeProperty.IndexVariable < 0 || !program.ListBlockInstance.TryGetValue(block, out var instance))
                throw new CompilerException(Resources.String96, new INNode[] { this });

            var variable = instance.GetVariableByIndex(storeProperty.IndexVariable);
            // The instance id is written as a constant block and pushed with PUSH_32. The
            // simulator runs the same push on those bytes, so the code stack and the simulated
            // stack stay in step.
            program.AddConstantBlockToCode(BitConverter.GetBytes(instance.InstanceId));
            program.AddFunctionalBlockToCode(FB.PUSH_32);
            Methods.Blocks[FB.PUSH_32].Invoke(program, BitConverter.GetBytes(instance.InstanceId));
            // The attribute carries the byte size of the target variable's value type, taken from
            // Architecture.SizeOf, together with the variable index and the set opcode.
            program.AddFunctionBlockVariableToCode(
                new VariableAttribute(Architecture.SizeOf(variable.Template.ValueType), VariableParameterTypes.Default),
                storeProperty.IndexVariable, FB.SET_TO_FUNCTIONAL_BLOCK_VAR);
            Methods.Blocks[FB.SET_TO_FUNCTIONAL_BLOCK_VAR].Invoke(program, variable);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            // The director is not restored with the element, so it is rebuilt here with the
            // default Discret input type whatever type the input had before.
            _buildDirector = CreateDirector();
        }
    }
}
