using System;
using System.ComponentModel;
using System.Reflection;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Объект, который окно свойств показывает для блока или фигуры.
    /// </summary>
    [Serializable]
    public abstract partial class PropertyBase : INotifyPropertyChanged, ICloneable
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Значение свойства, которое редактирует окно свойств.
        /// </summary>
        public object GetChildProperty(ITypeDescriptorContext context)
        {
            return context.PropertyDescriptor?.GetValue(this);
        }

        /// <summary>
        /// Признак, что окно свойств показывает свойство.
        /// </summary>
        internal virtual bool IsBrowsableProperty(PropertyInfo prInfo) => true;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Сообщает, что свойство, от которого зависит тип данных блока, изменилось; в событии
        /// передаётся прежнее значение.
        /// </summary>
        protected void OnPropertyVariableTypeChanging(string propertyName, object oldValue)
        {
            PropertyChanged?.Invoke(this, new PropertyValueChangingArgs(propertyName, oldValue));
        }

        public virtual object Clone()
        {
            var clone = (PropertyBase)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }
    }
}
