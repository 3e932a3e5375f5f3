using System;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Thrown by a host to an add-on when the project cannot give what the add-on asks for; the
    /// message is shown to the user.
    /// </summary>
    [Serializable]
    public class AddOnException : Exception
    {
        public AddOnException(string message) : base(message)
        {
        }
    }
}
