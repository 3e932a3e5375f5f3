using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Чтение переменной.
    /// </summary>
    [Serializable]
    public abstract class ElementVariable : Element
    {
        protected ElementVariable()
        {
        }
    }
}
