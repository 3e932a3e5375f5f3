using System;
using DomainTemplates;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A variable of the compiled program: the template it was made from, its id and address in
    /// the device and the value that the simulation gives it.
    /// </summary>
    public abstract class BaseVariable : IRealVariable
    {
        private object _valueSimulator;

        protected BaseVariable(VariableTemplate template)
        {
            Template = template ?? throw new ArgumentNullException(nameof(template));
            _valueSimulator = template.DefaultValue ?? VariableValueConverter.Instance.ConvertTo(0, template.ValueType);
        }

        public VariableTemplate Template { get; }

        /// <summary>
        /// Index of the variable in the program.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Address of the variable in its memory.
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// The value in the simulation.
        /// </summary>
        public object ValueSimulator => _valueSimulator;

        /// <summary>
        /// The value in the simulation, set without telling anyone.
        /// </summary>
        public object Value
        {
            get => _valueSimulator;
            set => _valueSimulator = value;
        }

        /// <summary>
        /// Sets the value in the simulation and tells those who watch the variable.
        /// </summary>
        public void SetSimulationValue(object value)
        {
            _valueSimulator = value;
            DomainEvents.Raise(new VariableValueChangedEvent(this, value));
        }

        public override string ToString() => Template.Name ?? Id.ToString();
    }
}
