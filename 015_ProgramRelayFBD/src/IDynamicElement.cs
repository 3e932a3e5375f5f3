using System.Collections.Generic;
using System.ComponentModel;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Lets a diagram element supply its own editable properties, described by property descriptors
    /// rather than fixed members.
    /// </summary>
    internal interface IDynamicElement
    {
        IEnumerable<PropertyDescriptor> GetPropertyDescriptors();
    }
}
