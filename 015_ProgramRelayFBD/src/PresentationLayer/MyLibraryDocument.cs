using Nevron.Diagram;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Документ библиотеки компонентов главного окна: его мастера перетаскиваются на схему.
    /// </summary>
    public class MyLibraryDocument : NLibraryDocument
    {
    }
}
