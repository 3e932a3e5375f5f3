using System;

namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// The answer of the relay does not fit the debug command it was sent for.
    /// </summary>
    public class InvalidResponseException : Exception
    {
        public InvalidResponseException()
            : base("Прибор прислал неверный ответ на команду отладки.")
        {
        }
    }
}
