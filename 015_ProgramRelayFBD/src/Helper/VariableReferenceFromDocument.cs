/*
 * Records that a named property of a diagram element refers to a variable, so the variable can be
 * detached from that element, located, type-checked or copied onto it. Identity is the element
 * reference plus the property name, and both Equals and GetHashCode use them.
 */
using System;
using System.Linq;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Helper
{
    [Serializable]
    public sealed class VariableReferenceFromDocument : BaseReferenceToVariableDescriptor, ICopyVariableReferenceTo
    {
        private readonly Element _element;

        private readonly string _propertyName;

        public VariableReferenceFromDocument(Element element, string propertyName, ReferenceToDocumentType referenceType, ReferenceAction referenceAction) : base(referenceType, referenceAction)
        {
            _element = element;
            _propertyName = propertyName;
        }

        internal Element Element => _element;

        /// <summary>
        /// Finds the property by name through reflection on the element's Property object and sets
        /// it to the empty variable; if no public property has that name, nothing happens.
        /// </summary>
        public override void ClearReference()
        {
            var property = _element.Property;

            var prop = property.GetType().GetProperty(_propertyName);

            if(prop != null)
            {
                prop.SetValue(property, EmptyVariableInfo.Instance);
            }
        }

        public override string GetPath()
        {
            // An element that is no longer on a drawing reports a resource message instead of its
            // own text.
            if (_element.Drawing != null)
            {
                return _element.ToString();
            }

            return Resources.ElementDoesNotExistAlready;
        }

        public override bool EqualsTarget(object target)
        {
            // Matches only the very same element instance, not an equal one.
            return ReferenceEquals(_element, target);
        }

        public override bool CanChangeVariableType(VariableType newType)
        {
            // A type change is allowed only if the element's ports accept the new primitive type.
            return _element.ArePortsCompatible(new PrimitivePortDataType(newType));
        }

        /// <summary>
        /// Throws if the element holds no variable descriptors; a descriptor already on the element
        /// is not set again.
        /// </summary>
        public void CopyTo(IVariableDescriptor variableDescriptor)
        {
            if (_element is not IVariableDescriptorContainer container)
            {
                throw new InvalidOperationException();
            }

            if (container.GetVariableDescriptors().Contains(variableDescriptor))
            {
                return;
            }

            container.SetVariableDescriptor(_propertyName, variableDescriptor);
        }

        public override bool Equals(object obj)
        {
            if (obj is not VariableReferenceFromDocument reference)
            {
                return false;
            }

            return ReferenceEquals(reference._element, _element) && string.Equals(reference._propertyName, _propertyName, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            // Combines both hashes with 397 as the multiplier, and null parts count as 0, so an
            // element hashing to h with a null name gives h * 397.
            return ((_element != null ? _element.GetHashCode() : 0) * 397) ^ (_propertyName != null ? _propertyName.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return $"[ElementId={_element.UniqueId}, PropertyName={_propertyName}]";
        }
    }
}
