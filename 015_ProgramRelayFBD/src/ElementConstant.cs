using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Константа.
    /// </summary>
    [Serializable]
    public class ElementConstant : Element
    {
        public ElementConstant()
        {
        }
    }
}
