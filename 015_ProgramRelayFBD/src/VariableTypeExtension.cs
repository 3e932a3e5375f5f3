using System;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Расширение описания входа модуля: тип входа задает значение параметра модуля с именем
    /// Name, каждому значению соответствует свой тип.
    /// </summary>
    [Serializable]
    public sealed class VariableTypeExtension
    {
        /// <summary>
        /// Имя параметра модуля, от которого зависит тип входа.
        /// </summary>
        public string Name { get; set; }

        public List<ValueToType> Matches { get; set; } = new List<ValueToType>();

        /// <summary>
        /// Значение параметра и имя типа входа при этом значении.
        /// </summary>
        [Serializable]
        public sealed class ValueToType
        {
            public string Value { get; set; }

            public string ToType { get; set; }
        }
    }
}
