using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Служебный блок, который держит в программе переменные, не связанные с другими блоками.
    /// </summary>
    [Serializable]
    internal abstract class ElementThatContainsUnusedVariables : Element
    {
    }
}
