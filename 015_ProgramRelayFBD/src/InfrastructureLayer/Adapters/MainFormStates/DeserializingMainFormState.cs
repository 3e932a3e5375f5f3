/*
 * Singleton main-form state used during deserialization that does nothing when the active view
 * changes.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;

internal sealed class DeserializingMainFormState : BaseMainFormState
{
    private DeserializingMainFormState()
    {
    }

    public static BaseMainFormState Instance { get; } = new DeserializingMainFormState();

    internal override void OnActiveViewChanged(IFormView form)
    {
    }
}
