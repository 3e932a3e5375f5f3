using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Входной блок модуля ввода-вывода, настраиваемый описанием модуля.
    /// </summary>
    [Serializable]
    public abstract class BaseInputDynamicElement : Element
    {
        protected BaseInputDynamicElement()
        {
        }
    }
}
