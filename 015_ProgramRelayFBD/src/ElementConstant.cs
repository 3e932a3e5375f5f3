using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Константа.
    /// </summary>
    [Serializable]
    public abstract class ElementConstant : Element
    {
        protected ElementConstant()
        {
        }
    }
}
