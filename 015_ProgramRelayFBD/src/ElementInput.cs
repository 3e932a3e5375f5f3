/*
 * An input terminal that loads one device input into the scheme under FB.LOAD. Each instance keeps
 * its input number and a variable descriptor. The descriptor is not serialized, so Create,
 * FromSnapshot and OnDeserialized each rebuild it. At build time the descriptor resolves to the
 * real program variable. Its value is pushed on the stack and its id is emitted as an int constant
 * of the LOAD block. GetVariableDescriptors exposes that single descriptor to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Элемент "Входная клемма": подаёт в схему значение входа устройства.
    /// </summary>
    [Serializable]
    public class ElementInput : BaseElementInput
    {
        /// <summary>
        /// Number of the device input. It goes into the snapshot and into every rebuilt variable
        /// descriptor.
        /// </summary>
        protected int indexInput;

        internal int IndexInput => indexInput;

        [NonSerialized]
        protected BaseVariableInfo _inputVariableInfo;

        public ElementInput() { }

        /// <summary>
        /// Без описания дескриптор - префикс ресурса и обозначение.
        /// </summary>
        protected ElementInput(string title, string description, int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
            : base(title, buildDirector, pointTopLeft, false, FB.LOAD)
        {
            this.indexInput = indexInput;
            // For example, with no description and title I1, the descriptor is the String63 prefix
            // followed by I1.
            descriptor = description ?? Properties.Resources.String63 + title;
        }

        protected ElementInput(int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
            : base(pointTopLeft, buildDirector, FB.LOAD)
        {
            this.indexInput = indexInput;
            // This overload gets no title argument, so the descriptor uses the title set by the
            // base constructor.
            descriptor = Properties.Resources.String63 + title;
        }

        /// <summary>
        /// Клемма с рамкой заданного размера, которую строит сам элемент.
        /// </summary>
        protected ElementInput(string title, int indexInput, NPointF pointTopLeft, NSizeF size)
            : base(title, null, pointTopLeft, false, FB.LOAD)
        {
            this.indexInput = indexInput;
            // The base gets a null build director, and the given size is kept for CreateElement to
            // draw the frame.
            sizeElement = size;
            descriptor = Properties.Resources.String63 + title;
        }

        protected ElementInput(ElementInputSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            defaultValue = 0;
            indexInput = snapshot.Index;
        }

        public static ElementInput Create(InOutDescription inputDescription, int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
        {
            var input = new ElementInput(inputDescription.Title, inputDescription.Description, indexInput, pointTopLeft, buildDirector)
            {
                DefaultValue = 0
            };
            input.property = new PropertyElement(input);
            // Любой тип вывода, кроме вещественного, даёт дискретную переменную.
            input._inputVariableInfo = new InputVariableInfo(indexInput) { NameVariable = input.title, TypeVariable = inputDescription.PinType == VariableType.Float ? VariableType.Float : VariableType.Discret };
            // Initialize runs only after the property and the variable descriptor have both been
            // assigned.
            input.Initialize();

            return input;
        }

        internal static ElementInput FromSnapshot(ElementInputSnapshot snapshot)
        {
            // Тип переменной входа - тип линии его единственного выхода.
            var type = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine.DataType;
            var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, snapshot.ElementSnapshot.FontSize, null, type, mainShapeWidth: 10);

            // The private constructor resets the default value to 0 and restores the input number.
            // The property and descriptor are then set before InitializeBySnapshot.
            var input = new ElementInput(snapshot, director);
            input.property = new PropertyElement(input, snapshot.ElementSnapshot);
            input._inputVariableInfo = new InputVariableInfo(snapshot.Index) { NameVariable = input.title, TypeVariable = type };
            input.InitializeBySnapshot(snapshot.ElementSnapshot);

            return input;
        }

        public ElementInputSnapshot CreateSnapshot()
        {
            return new ElementInputSnapshot(CreateElementSnapshot(), indexInput);
        }

        /// <summary>
        /// Строит рамку и обозначение клеммы своего размера.
        /// </summary>
        internal virtual void CreateElement()
        {
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            // The serialization hook only delegates, so a subclass can override the virtual method
            // and choose the variable type its own way.
            OnDeserialized();
        }

        protected virtual void OnDeserialized()
        {
            // Дескриптор переменной не сохраняется, его строят заново по номеру входа и типу портов.
            _inputVariableInfo = new InputVariableInfo(indexInput) { NameVariable = title, TypeVariable = GetVariableTypeFromPorts(Ports) };
        }

        protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            // Значение входа кладётся на стек, блок загрузки получает номер переменной.
            var variable = _inputVariableInfo.GetRealVariable(program);
            // The title is passed as a lambda, so it is read only when the stack needs it. The
            // value is pushed before the LOAD block is built.
            program.Stack.PushVariable(variable, () => Title);
            ConstantElement<int>.Create(typeFB, variable.Id).Build(program, compiler, context);
        }

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // An input always reports exactly one descriptor, its own.
            yield return GetVariableDescriptor();
        }

        protected internal virtual IVariableDescriptor GetVariableDescriptor()
        {
            // This returns the field as it is, which is null until one of the creation paths or
            // deserialization has built it.
            return _inputVariableInfo;
        }
    }
}
