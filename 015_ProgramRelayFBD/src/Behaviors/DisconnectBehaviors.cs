namespace ProgramRelayFBD.Behaviors
{
    using System;

    /// <summary>
    /// Что блок делает, когда его отсоединяют от того, с чем он связан не линией.
    /// </summary>
    public abstract class BaseDisconnectBehavior
    {
        protected BaseDisconnectBehavior(Element element)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
        }

        protected Element Element { get; }

        public abstract void Disconnect();
    }

    /// <summary>
    /// Блок, который ссылается на переменную свойством, при отсоединении остаётся без переменной.
    /// </summary>
    public sealed class VariableDisconnectBehavior : BaseDisconnectBehavior
    {
        private readonly string _variablePropertyName;

        public VariableDisconnectBehavior(Element element, string variablePropertyName) : base(element)
        {
            _variablePropertyName = variablePropertyName;
        }

        public override void Disconnect()
        {
            var property = Element.Property;
            property.GetType().GetProperty(_variablePropertyName)?.SetValue(property, null);
        }
    }
}
