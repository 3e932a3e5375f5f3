/*
 * Extends PropertyChangedEventArgs so a change notification also carries the property's previous
 * value, set by the constructor and replaceable through OldValue.
 */
using System.ComponentModel;

namespace ProgramRelayFBD
{
	public class PropertyValueChangingArgs : PropertyChangedEventArgs
	{
		private object _oldValue;

		public object OldValue
		{
			get { return this._oldValue; }
			set { this._oldValue = value; }
		}

		public PropertyValueChangingArgs(string propertyName, object oldValue) : base(propertyName)
		{
			this._oldValue = oldValue;
		}
	}
}
