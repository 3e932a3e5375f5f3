using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Module that makes the model of the settings of one of the device's inputs or outputs; the
    /// element of the input or output takes its properties from the model.
    /// </summary>
    public interface IInOutModelFactory
    {
        IModelInfo CreateModel(IInputOutputDescription description);
    }
}
