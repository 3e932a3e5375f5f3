using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Функциональный блок с обозначением, входами слева и выходами справа.
    /// </summary>
    [Serializable]
    public abstract class ElementBlock : Element
    {
        protected ElementBlock()
        {
        }
    }
}
