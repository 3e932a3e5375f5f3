using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    /// <summary>
    /// Значение поля панели вместе со значением по умолчанию; изменение дает новый экземпляр.
    /// </summary>
    public sealed class ValueWithDefault<T>
    {
        public ValueWithDefault(T value, T defaultValue)
        {
            Value = value;
            DefaultValue = defaultValue;
        }

        public T Value { get; }

        public T DefaultValue { get; }

        public static ValueWithDefault<T> AsDefault(T defaultValue) => new ValueWithDefault<T>(defaultValue, defaultValue);

        public ValueWithDefault<T> ChangeValue(T value) => new ValueWithDefault<T>(value, DefaultValue);

        /// <summary>
        /// Пользователь задал значение, отличное от значения по умолчанию.
        /// </summary>
        public bool IsNotEqualsDefault() => !EqualityComparer<T>.Default.Equals(Value, DefaultValue);

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
