/*
 * Wraps an existing property descriptor and forwards value access, reset, serialization checks and
 * type information to it. Only the read-only decision differs: it is worked out from
 * DependentReadOnlyAttribute instances checked against a target object given at construction.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    internal sealed class SimplePropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor _inner;
        /// <summary>
        /// Object that every DependentReadOnlyAttribute is compared against in IsReadOnly, so the
        /// same property can be editable for one target and read-only for another.
        /// </summary>
        private readonly object _target;

        /// <summary>
        /// base(inner) copies the inner descriptor's name and attributes, which is where IsReadOnly
        /// reads its attributes from.
        /// </summary>
        public SimplePropertyDescriptor(PropertyDescriptor inner, object target)
            : base(inner)
        {
            _inner = inner;
            _target = target;
        }

        public override bool CanResetValue(object component)
        {
            return _inner.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            return _inner.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            _inner.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            _inner.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _inner.ShouldSerializeValue(component);
        }

        public override Type ComponentType => _inner.ComponentType;

        /// <summary>
        /// Read-only only when every DependentReadOnlyAttribute's IsEquals(_target) returns true.
        /// With no such attribute, DefaultIfEmpty yields a single false, so the property is
        /// editable. The inner descriptor's own IsReadOnly is not consulted.
        /// </summary>
        public override bool IsReadOnly => Attributes.OfType<DependentReadOnlyAttribute>()
            .Select(item => item.IsEquals(_target))
            .DefaultIfEmpty(false)
            .All(item => item);

        public override Type PropertyType => _inner.PropertyType;
    }
}
