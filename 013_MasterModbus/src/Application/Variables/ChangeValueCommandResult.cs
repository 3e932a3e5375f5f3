namespace MasterModbus.Application.Variables;

/// <summary>
/// The register the variable ends up with; Message says why the requested one was not taken and
/// is null when it was.
/// </summary>
public sealed class ChangeValueCommandResult
{
    public uint Register { get; }
    public string Message { get; }

    public ChangeValueCommandResult(uint register, string message = null)
    {
        Register = register;
        Message = message;
    }
}
