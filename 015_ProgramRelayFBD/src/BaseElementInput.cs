/*
 * Base for diagram input elements that display a simulated variable. Subclasses supply the
 * variable descriptors; during simulation, SimulationOutput takes the first BaseVariableInfo,
 * reads its real variable from the compiled program, converts the simulator value to binary or
 * boolean, and posts a UI update that switches the on/off state and shows the value on the first
 * output shape. Building marks the element as an input-door route obstacle, and protection allows
 * changes, with copying added when non-serialized objects are created.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Nevron.Diagram;
using Nevron.GraphicsCore;

using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Properties;

using Jalmenex.ProgrammableRelay;
using Jalmenex.Compiling;

namespace ProgramRelayFBD
{
    [Serializable]
    public abstract class BaseElementInput : Element, ISimulationIO, IVariableDescriptorContainer
    {
        #region Абстрактные методы

        /// <summary>
        /// Возвращает дескрипторы переменных элемента.
        /// </summary>
        /// <returns>
        /// Дескрипторы переменных.
        /// </returns>
        /// <remarks>
        /// Каждый переходник обязан переопределить данный метод.
        /// </remarks>
        /// <seealso cref="SetVariableDescriptor"/>
        public abstract IEnumerable<IVariableDescriptor> GetVariableDescriptors();

        #endregion

        #region ctor

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        protected BaseElementInput() { }

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="title">
        /// Обозначение элемента.
        /// </param>
        /// <param name="buildDirector">
        /// Построитель элемента.
        /// </param>
        /// <param name="pointTopLeft">
        /// Координаты левого верхнего угла элемента.
        /// </param>
        /// <param name="isInvertOutput">
        /// Признак инвертирования выхода элемента.
        /// </param>
        protected BaseElementInput(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft,
            bool isInvertOutput, FB type)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, type)
        {
        }

        protected BaseElementInput(NPointF pointTopLeft, ElementBaseDirector buildDirector, FB type) :
            base(pointTopLeft, buildDirector, false, type)
        {
        }

        protected BaseElementInput(ElementSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot, buildDirector)
        {
        }

        #endregion

        #region Методы

        internal override void BuildElement(ElementBaseDirector director)
        {
            base.BuildElement(director);
            // Assigned after the base build, so this value stays even if the base build sets
            // another.
            RouteObstacleType = RouteObstacleType.InputDoor;
        }

        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();

            // Only the first text primitive receives the title; if none exists, the change is not
            // shown.
            NTextPrimitive primitive = Primitives.Nodes.OfType<NTextPrimitive>().FirstOrDefault();
            if (primitive != null)
            {
                primitive.Text = title;
            }
        }

        internal override NAbilities GetProtection()
        {
            return new NAbilities(NAbilitiesMaskEx.Changable);
        }

        internal override NRectangleF GetRectMove(NDrawingDocument document)
        {
            // Movement is limited to the whole document area.
            return document.Bounds;
        }

        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();

            // Copying is added to the current mask; if it is already allowed, the protection
            // object is left unchanged.
            if (!Protection.Copy)
            {
                Protection = new NAbilities(Protection.Mask | AbilitiesMask.Copy);
            }
        }

        public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var outputValueShapes = OutputValueShapes;
            // With no output value shape there is nothing to display, so the method returns before
            // any variable lookup.
            if (outputValueShapes.Count <= 0) return;
            // Only the first descriptor of type BaseVariableInfo is used; any others are ignored.
            var variableInfo = GetVariableDescriptors().OfType<BaseVariableInfo>().FirstOrDefault();
            if (variableInfo == null)
            {
                throw new InvalidOperationException(Resources.VariableDescriptorNotDefined);
            }
            var property = variableInfo.GetRealVariable(program);
            // Binary variables stay binary; every other value type is converted as boolean.
            var targetType = property.Template.ValueType == VariableType.enumtypeBin ? VariableType.enumtypeBin : VariableType.enumtypeBool;
            var simulateValue = VariableValueConverter.Instance.ConvertFrom(property.ValueSimulator, targetType);
            // Read outside the posted callback, so the delegate captures this shape and the
            // already converted value.
            var shape = outputValueShapes[0];
            // UI changes go through the context's Post; the element turns on when any converted
            // item is nonzero, e.g. values {0, 0, 1} turn it on and {0, 0} turn it off.
            context.Post(() =>
            {
                if (simulateValue.Any(item => item != 0)) SetTurnOnState();
                else SetTurnOffState();
                shape.SetNewValue(simulateValue);
                shape.Visible = true;
            });
        }

        /// <summary>
        /// ResetIO and InitializeIO do nothing here; subclasses may override them.
        /// </summary>
        public virtual void ResetIO(BaseCompiler compiler)
        {
        }

        public virtual void InitializeIO(BaseCompiler compiler)
        {
        }

        public virtual void DeinitializeIO()
        {
            // Deinitialization returns the element to its default visual state.
            SetDefaultState();
        }

        #endregion

        #region IVariableDescriptorContainer members

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
