using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Выходная клемма схемы.
    /// </summary>
    [Serializable]
    public abstract class BaseElementOutput : Element
    {
        protected BaseElementOutput()
        {
        }
    }
}
