/*
 * Presents an array's range text and element type as the object a PropertyGrid edits, through the
 * Range and ElementType properties. Property descriptors come from TypeDescriptor, are filtered by
 * DependentBrowsableAttribute and are wrapped in SimplePropertyDescriptor, while the other
 * ICustomTypeDescriptor members pass straight to TypeDescriptor. Range is checked by its
 * validation attributes before a change is announced. The PropertyChanged events raised here are
 * what the owning presenter listens to in order to apply edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Класс отвечащий за отображение массива 
    /// </summary>
    internal sealed class ArrayVariableViewModel : BaseViewModelWithDataAnnotation, ICustomTypeDescriptor, IDeviceDescriptor
    {
        /// <summary>
        /// Cодержит информациию об устройстве
        /// </summary>
        private readonly DeviceDescription _deviceDescription;

        /// <summary>
        /// Диапазон переменной массива
        /// </summary>
        private ValueWithDefault<string> _arrayRanges;

        /// <summary>
        /// Тип элемента массива
        /// </summary>
        private ValueWithDefault<VariableType> _elementType;
        
        /// <summary>
        /// Диапазон переменной массива
        /// </summary>
        [MyDisplayName(nameof(Resources.ArrayRange))]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.StringValueContainsSpace))]
        [ArrayVariableRangeValidator]
        [MyDescription(nameof(Resources.ArrayRangeDescription))]
        public string Range
        {
            get => _arrayRanges.Value;
            set
            {
                // The new text is stored before validation, so an invalid range stays visible in
                // the grid; PropertyChanged is raised only when Validate accepts it, so listeners
                // never receive an invalid range.
                _arrayRanges = _arrayRanges.ChangeValue(value);
                if (!Validate(value, nameof(Range))) 
                    return;
                OnPropertyChanged(nameof(Range));
            }
        }

        /// <summary>
        /// Returning false keeps the grid from showing Range as changed from its default, whatever
        /// its value.
        /// </summary>
        private bool ShouldSerializeRange()
        {
            return false;
        }

        /// <summary>
        /// Тип переменной массива
        /// </summary>
        [MyDisplayName(nameof(Resources.ArrayElementType))]
        [TypeConverter(typeof(EnumTypeWithNoArrayConverter))]
        [MyDescription(nameof(Resources.ArrayElementTypeDescription))]
        public VariableType ElementType
        {
            get => _elementType.Value;
            set
            {
                // The event fires on every assignment, even when the same type is set again.
                _elementType = _elementType.ChangeValue(value);
                OnPropertyChanged(nameof(ElementType));
            }
        }

        private bool ShouldSerializeElementType()
        {
            // The grid shows ElementType as modified only when its value differs from the default
            // held in the ValueWithDefault pair.
            return _elementType.IsNotEqualsDefault();
        }

        /// <summary>
        /// Both pairs carry a current value and a default; the element type's default is what
        /// ShouldSerializeElementType compares with.
        /// </summary>
        public ArrayVariableViewModel(ValueWithDefault<string> arrayRanges, ValueWithDefault<VariableType> elementType, DeviceDescription deviceDescription) : base (null)
        {
            _arrayRanges = arrayRanges;
            _elementType = elementType;
            _deviceDescription = deviceDescription;
        }

        public AttributeCollection GetAttributes()
        {
            // Passing true makes TypeDescriptor read this class's own metadata instead of calling
            // back into these ICustomTypeDescriptor methods; the other delegating members follow
            // the same pattern.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // An empty filter returns every property that passes the DependentBrowsable check.
            return GetProperties(Array.Empty<Attribute>());
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var propertyDescriptors = new List<PropertyDescriptor>();
            var propertyCollection = TypeDescriptor.GetProperties(this, attributes, true);
            foreach (PropertyDescriptor item in propertyCollection)
            {
                // тк этот viewModel будем отображать в propertyGrid,
                // то необходимо реализовать механизм отображения свойств в PropertyGrid управляемый атрибутами 
                if (!item.Attributes.OfType<DependentBrowsableAttribute>().All(item => item.IsEquals(this)))
                    continue;

                propertyDescriptors.Add(new SimplePropertyDescriptor(item, this));
            }

            return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor handed out belongs to this object, so it is the owner for any
            // property.
            return this;
        }

        public DeviceDescription GetDeviceDescription()
        {
            // Returns the device description supplied by the presenter that created this view
            // model.
            return _deviceDescription;
        }
    }
}
