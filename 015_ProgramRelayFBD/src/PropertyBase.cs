using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Объект, который окно свойств показывает для блока или фигуры.
    /// </summary>
    [Serializable]
    public abstract class PropertyBase
    {
    }
}
