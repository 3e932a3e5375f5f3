using Jalmenex.ExternalInterfaces.Interfaces;

namespace Jalmenex.ExternalInterfaces.Validators
{
    /// <summary>
    /// Asks the validators of a chain to check one parameter of a variable.
    /// </summary>
    public sealed class Rs485Request
    {
        public Rs485Request(Rs485ValidatingParameter parameter)
        {
            Parameter = parameter;
        }

        public Rs485ValidatingParameter Parameter { get; }
    }
}
