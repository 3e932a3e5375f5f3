using System.Collections.Generic;
using System.ComponentModel;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Lets a diagram element supply its own editable properties, described by property descriptors
    /// rather than fixed members.
    /// </summary>
    public interface IDynamicElement
    {
        IEnumerable<PropertyDescriptor> GetPropertyDescriptors();

        /// <summary>
        /// Номер входа или выхода в модуле.
        /// </summary>
        int Index { get; }

        string Title { get; set; }

        /// <summary>
        /// Настройки, которые задаёт модуль.
        /// </summary>
        IDynamicElementProperties Properties { get; }

        /// <summary>
        /// Даёт портам элемента тип данных.
        /// </summary>
        void SetPortType(VariableType type);
    }
}
