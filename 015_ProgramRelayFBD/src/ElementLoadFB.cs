using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Загрузка значения в функциональный блок.
    /// </summary>
    [Serializable]
    public abstract class ElementLoadFB : Element
    {
        protected ElementLoadFB()
        {
        }
    }
}
