/*
 * Declares an object-typed value with object-typed bounds, two setters that return bool, a call to
 * raise its change, and the text of its range.
 */
namespace ProgramRelayFBD
{
    using System;

    #region Interface IValueProperty

    public interface IValueProperty
    {
        object Value
        {
            get;
            set;
        }
        object MinValue
        {
            get;
            set;
        }
        object MaxValue
        {
            get;
            set;
        }

        bool SetValue(object value);
        bool TrySetValue(object value);
        void PerformValueChanged();
        string GetRangeToString();
    }
    #endregion
}
