using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Выходной блок модуля ввода-вывода, настраиваемый описанием модуля.
    /// </summary>
    [Serializable]
    public abstract class BaseOutputDynamicElement : BaseElementOutput
    {
        protected BaseOutputDynamicElement()
        {
        }
    }
}
