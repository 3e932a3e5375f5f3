using System;

namespace ProgramRelayFBD.DomainLayer.Exceptions
{
    /// <summary>
    /// Ошибка при добавлении или изменении переменной проекта.
    /// </summary>
    public class VariableInfoException : Exception
    {
        public VariableInfoException()
        {
        }

        public VariableInfoException(string message) : base(message)
        {
        }
    }
}
