/*
 * Feeds a property grid with the dynamic parameters of an element plus its own Comment property,
 * through ICustomTypeDescriptor. The constructor builds one fixed descriptor list: first the
 * supplied parameter descriptors, then the properties that TypeDescriptor finds on this object.
 * GetProperties returns that list whatever filter is passed. Every descriptor gets this object as
 * its owner, and Comment reads and writes the element's properties directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public class ParametersViewModel : MVP.BaseViewModelWithDataAnnotation, ICustomTypeDescriptor
    {
        private readonly IDynamicElementProperties _elementProperties;

        private readonly PropertyDescriptorCollection _propertyDescriptorCollection;

        [Browsable(true)]
        [MyCategory(nameof(Resources.PropertyGrid_Misc))]
        [MyDisplayName(nameof(Resources.String46))]
        [MyDescription(nameof(Resources.String50))]
        [Editor(typeof(MultilineTextEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(EditablePropertyTypeConverter))]
        public string Comment
        {
            get
            {
                return _elementProperties.Comment;
            }
            set
            {
                _elementProperties.Comment = value;
            }
        }

        /// <summary>
        /// The grid finds this method by the ShouldSerialize naming convention. Returning false
        /// means Comment is never shown as changed from a default.
        /// </summary>
        private bool ShouldSerializeComment()
        {
            return false;
        }

        public ParametersViewModel(
            IEnumerable<PropertyDescriptor> properties,
            IDynamicElementProperties elementProperties)
            : base(null)
        {
            this._elementProperties = elementProperties;
            // Runs after _elementProperties is set, because reflecting this object's properties
            // can read Comment.
            this._propertyDescriptorCollection = 
                new PropertyDescriptorCollection(properties.Concat(GetDefaultPropertyDescriptors()).ToArray());
        }
        
        public AttributeCollection GetAttributes()
        {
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

        /// <summary>
        /// No default property, so the grid starts with no property preselected.
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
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

        /// <summary>
        /// The attribute filter is ignored; the list built in the constructor is always returned.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return _propertyDescriptorCollection;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return GetProperties(Array.Empty<Attribute>());
        }


        /// <summary>
        /// Every descriptor, parameter ones included, receives this view model as the component.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        private IEnumerable<PropertyDescriptor> GetDefaultPropertyDescriptors()
        {
            // Passing true skips this class's own ICustomTypeDescriptor methods. Without it, the
            // lookup would come back to GetProperties while the collection is still being built.
            var standardProperties = TypeDescriptor.GetProperties(this, Array.Empty<Attribute>(), true);
            return from PropertyDescriptor pd in standardProperties
                   select pd;
        }
    }
}
