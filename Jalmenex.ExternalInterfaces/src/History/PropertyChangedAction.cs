using System;
using System.Reflection;
using Nevron.Diagram;

namespace Jalmenex.ExternalInterfaces.History
{
    /// <summary>
    /// Change of a property of an object: doing and undoing both swap the value of the property
    /// with the one kept in the state.
    /// </summary>
    public class PropertyChangedAction : IHistoryCommand
    {
        private readonly object _target;
        private readonly StateProperty _state;
        private readonly NDocument _document;
        private readonly bool _refreshViews;

        public PropertyChangedAction(object target, StateProperty state) : this(target, state, null, false)
        {
        }

        /// <summary>
        /// With refreshViews the views of the document are refreshed after each swap.
        /// </summary>
        public PropertyChangedAction(object target, StateProperty state, NDocument document, bool refreshViews)
        {
            _target = target ?? throw new ArgumentNullException(nameof(target));
            _state = state ?? throw new ArgumentNullException(nameof(state));
            _document = document;
            _refreshViews = refreshViews;
        }

        /// <summary>
        /// False when the object has no such property.
        /// </summary>
        public bool Execute()
        {
            var property = _target.GetType().GetProperty(_state.Name,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property == null)
                return false;

            var currentValue = property.GetValue(_target, null);
            if (!Equals(currentValue, _state.Value))
                property.SetValue(_target, _state.Value, null);

            _state.Value = currentValue;
            if (_refreshViews)
                _document?.SmartRefreshAllViews();

            return true;
        }

        public bool UnExecute()
        {
            return Execute();
        }
    }
}
