/*
 * Internal view contract exposing a single readable and writable Text property.
 */
namespace ProgramRelayFBD
{
    using Jalmenex.General;

    internal interface IManagerVariableView
    {
        string Text { get; set; }
    }

}
