using System;
using System.ComponentModel;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Row of a table of variables: shows the variable it wraps and tells when the user has changed
    /// it.
    /// </summary>
    public abstract class VariableInfoBaseDecorator
    {
        private bool _isModified;

        /// <summary>
        /// Raised each time a change of the user is written to the variable.
        /// </summary>
        public event EventHandler Modified;

        public event EventHandler NameVariableChanged;

        [Browsable(false)]
        public abstract BaseVariableInfo InfoVariable { get; }

        [Browsable(false)]
        public bool IsModified
        {
            get => _isModified;
            protected set
            {
                _isModified = value;
                if (value)
                {
                    Modified?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected void OnNameVariableChanged() => NameVariableChanged?.Invoke(this, EventArgs.Empty);

        public override string ToString() => InfoVariable.ToString();
    }
}
