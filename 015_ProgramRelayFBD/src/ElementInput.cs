using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Входная клемма схемы.
    /// </summary>
    [Serializable]
    public class ElementInput : Element
    {
        public ElementInput()
        {
        }
    }
}
