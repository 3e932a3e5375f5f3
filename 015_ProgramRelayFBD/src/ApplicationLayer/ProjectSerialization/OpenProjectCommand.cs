/*
 * Bundles the inputs for opening a project: the file, its storage format, the message output and
 * the presenters used during loading.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public class OpenProjectCommand
{
    public string FileName { get; }
    public IMessageAdapter MessageStreamOut { get; }
    /// <summary>
    /// The only settable property; after construction it is never null.
    /// </summary>
    public IProgressPresenter ProgressPresenter { get; set; }
    public ILoadVisualizationModuleService LoadVisualizationModuleService { get; }
    public ISerializationPresenter SerializationPresenter { get; }
    public StorageFormat StorageFormat { get; }

    public OpenProjectCommand(
        StorageFormat storageFormat,
        string fileName,
        IMessageAdapter messageStreamOut,
        ILoadVisualizationModuleService loadVisualizationModuleService,
        ISerializationPresenter serializationPresenter,
        IProgressPresenter? progressPresenter = null)
    {
        // Throws on a null or empty name, with the parameter name as the exception message.
        if (string.IsNullOrEmpty(fileName))
        {
            throw new ArgumentException("fileName");
        }

        FileName = fileName;
        MessageStreamOut = messageStreamOut;
        LoadVisualizationModuleService = loadVisualizationModuleService;
        SerializationPresenter = serializationPresenter;
        StorageFormat = storageFormat;
        // Falls back to an empty presenter so loaders can report progress without null checks.
        ProgressPresenter = progressPresenter ?? new EmptyProgressPresenter();
    }
}
