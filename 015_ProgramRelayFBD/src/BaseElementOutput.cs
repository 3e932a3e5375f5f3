using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Выходная клемма схемы: записывает пришедшее значение в переменную выхода устройства.
    /// </summary>
    [Serializable]
    public abstract class BaseElementOutput : Element, ISimulationIO, IVariableDescriptorContainer, IOrderSorting
    {
        #region Абстрактные методы

        /// <summary>
        /// Возвращает дескрипторы переменных элемента.
        /// </summary>
        public abstract IEnumerable<IVariableDescriptor> GetVariableDescriptors();

        #endregion

        #region ctor

        protected BaseElementOutput()
        {
        }

        protected BaseElementOutput(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft,
            bool isInvertOutput, FB type)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, type)
        {
        }

        protected BaseElementOutput(NPointF pointTopLeft, ElementBaseDirector buildDirector, bool isInvertOutput, FB type)
            : base(pointTopLeft, buildDirector, isInvertOutput, type)
        {
        }

        protected BaseElementOutput(ElementSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot, buildDirector)
        {
        }

        #endregion

        #region Методы

        internal override NAbilities GetProtection()
        {
            return new NAbilities(NAbilitiesMaskEx.Changable);
        }

        /// <summary>
        /// Показывает значение, записанное в переменную выхода: вид клеммы и фигуру значения.
        /// </summary>
        public override void SimulationOutput(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            var descriptor = GetVariableDescriptors().FirstOrDefault()
                ?? throw new InvalidOperationException(Resources.VariableDescriptorNotDefined);
            if (!(descriptor.GetVariable(program) is BaseVariable variable))
                return;
            var simulateValue = VariableValueConverter.Instance.ConvertFrom(variable.ValueSimulator, variable.Template.ValueType);
            var shape = InputsValueShapes.FirstOrDefault();
            context.Post(() =>
            {
                SetState(simulateValue);
                if (shape == null)
                    return;
                shape.SetNewValue(simulateValue);
                shape.Visible = true;
            });
        }

        /// <summary>
        /// Вид клеммы по значению выхода: ненулевое значение включает её.
        /// </summary>
        protected virtual void SetState(byte[] simulationValue)
        {
            if (simulationValue.Any(item => item != 0))
                SetTurnOnState();
            else
                SetTurnOffState();
        }

        public virtual void InitializeIO(BaseCompiler compiler)
        {
        }

        public virtual void ResetIO(BaseCompiler compiler)
        {
        }

        public virtual void DeinitializeIO()
        {
            // Вне моделирования клемма выглядит как обычно.
            SetDefaultState();
        }

        #endregion

        #region IOrderSorting members

        /// <summary>
        /// Выходы выполняются в группе выходов в порядке своих номеров.
        /// </summary>
        public GroupOrder OrderGroup => GroupOrder.Output;

        public int Order
        {
            get => OrderExecution;
            set => OrderExecution = value;
        }

        /// <summary>
        /// Номер выхода в порядке выполнения стоит слева от клеммы.
        /// </summary>
        public ShapeOrderExecution CreateOrderShapes(int executionOrder)
        {
            return new ShapeOrderExecution(executionOrder, new NRectangleF(Bounds.Left - 24f, Bounds.Top, 20f, 20f));
        }

        #endregion

        #region IVariableDescriptorContainer members

        /// <summary>
        /// Output blocks take their descriptors from GetVariableDescriptors and do not accept new
        /// ones.
        /// </summary>
        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
