using System;
using System.Globalization;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Value of an element property with an optional range. A value outside the range, or one that
    /// does not convert to the type of the current value, is refused.
    /// </summary>
    [Serializable]
    public class ValueProperty : IValueProperty, ICloneable
    {
        protected object value;
        protected object minValue;
        protected object maxValue;
        private MyEvent _event = new MyEvent();

        public ValueProperty()
        {
        }

        public ValueProperty(object value)
        {
            this.value = value;
        }

        public ValueProperty(object value, object min, object max)
        {
            this.value = value;
            minValue = min;
            maxValue = max;
        }

        internal MyEvent Event => _event ??= new MyEvent();

        public object Value
        {
            get => value;
            set => this.value = value;
        }

        public object MinValue
        {
            get => minValue;
            set => minValue = value;
        }

        public object MaxValue
        {
            get => maxValue;
            set => maxValue = value;
        }

        /// <summary>
        /// Stores the value when it is accepted and tells the subscribers.
        /// </summary>
        public bool SetValue(object newValue)
        {
            if (!TrySetValue(newValue))
            {
                return false;
            }

            PerformValueChanged();
            return true;
        }

        /// <summary>
        /// Converts the value to the type of the current one and stores it if it lies in the range.
        /// </summary>
        public virtual bool TrySetValue(object newValue)
        {
            object converted = newValue;
            if (value != null && newValue != null && value.GetType() != newValue.GetType() && value is IConvertible)
            {
                converted = Convert.ChangeType(newValue, value.GetType(), CultureInfo.CurrentCulture);
            }

            if (!IsInRange(converted))
            {
                return false;
            }

            value = converted;
            return true;
        }

        public void PerformValueChanged() => Event.OnValueChanged(this, EventArgs.Empty);

        public void PerformValueChange() => PerformValueChanged();

        public string GetRangeToString() =>
            minValue == null && maxValue == null ? string.Empty : $"{minValue} .. {maxValue}";

        protected bool IsInRange(object candidate)
        {
            if (candidate is not IComparable comparable)
            {
                return true;
            }

            return (minValue == null || comparable.CompareTo(Convert.ChangeType(minValue, candidate.GetType(), CultureInfo.InvariantCulture)) >= 0)
                   && (maxValue == null || comparable.CompareTo(Convert.ChangeType(maxValue, candidate.GetType(), CultureInfo.InvariantCulture)) <= 0);
        }

        public virtual object Clone()
        {
            var clone = (ValueProperty)MemberwiseClone();
            clone._event = new MyEvent();
            return clone;
        }

        public override string ToString() => value?.ToString() ?? string.Empty;

        /// <summary>
        /// Имя типа, в котором значение выгружается.
        /// </summary>
        public virtual string GetExportType() => value?.GetType().FullName;
    }
}
