using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Чтение переменной.
    /// </summary>
    [Serializable]
    public class ElementVariable : Element
    {
        public ElementVariable()
        {
        }
    }
}
