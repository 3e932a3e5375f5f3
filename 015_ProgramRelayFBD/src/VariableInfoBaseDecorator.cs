using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Row of a table of variables: shows the variable it wraps and tells when the user has changed
    /// it.
    /// </summary>
    public abstract class VariableInfoBaseDecorator : IVariableDescriptorViewModel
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

        /// <summary>
        /// Names of the columns whose text holds the string of the last filter.
        /// </summary>
        [Browsable(false)]
        public IList<string> FilteredBy { get; } = new List<string>();

        /// <summary>
        /// True when the text of a column of the row holds the criteria, whatever its case; an empty
        /// criteria lets every row through and marks no column.
        /// </summary>
        public bool FilterByString(string criteria)
        {
            ClearFiltrationProperties();
            if (string.IsNullOrEmpty(criteria))
            {
                return true;
            }

            foreach (var property in TypeDescriptor.GetProperties(this).Cast<PropertyDescriptor>().Where(item => item.IsBrowsable))
            {
                var text = property.GetValue(this)?.ToString();
                if (text != null && text.IndexOf(criteria, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    FilteredBy.Add(property.Name);
                }
            }

            return FilteredBy.Count > 0;
        }

        public void ClearFiltrationProperties() => FilteredBy.Clear();

        protected void OnNameVariableChanged() => NameVariableChanged?.Invoke(this, EventArgs.Empty);

        public override string ToString() => InfoVariable.ToString();
    }
}
