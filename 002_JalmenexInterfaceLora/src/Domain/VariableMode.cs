/*
 * Whether a variable is read or written; Read is the default value, 0.
 */
namespace Jalmenex.InterfaceLora.Domain
{
    internal enum VariableMode
    {
        Read,
        Write,
    }
}
