using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Входная клемма схемы.
    /// </summary>
    [Serializable]
    public abstract class ElementInput : Element
    {
        protected ElementInput()
        {
        }
    }
}
