using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Value property of variables and element parameters, whose type follows the variable type
    /// (see ExtensionMethods.ConvertToNewType).
    /// </summary>
    [Serializable]
    public class ValuePropertyEx : ValueProperty
    {
        public ValuePropertyEx()
        {
        }

        public ValuePropertyEx(object value) : base(value)
        {
        }

        public ValuePropertyEx(object value, object min, object max) : base(value, min, max)
        {
        }
    }
}
