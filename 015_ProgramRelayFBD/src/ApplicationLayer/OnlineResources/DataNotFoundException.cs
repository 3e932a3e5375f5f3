using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    /// <summary>
    /// Thrown only to signal that requested data is absent; it carries no message.
    /// </summary>
    public sealed class DataNotFoundException : Exception
    {
        public DataNotFoundException()
        {
            //Ничего не делаем, просто флаг, что инфы нет.
        }
    }
}
