using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Чтение переменной.
    /// </summary>
    [Serializable]
    public abstract partial class ElementVariable : Element
    {
        protected ElementVariable()
        {
        }
    }
}
