/*
 * Copies every value of an existing open command, which re-runs the file-name check, and adds the
 * proxy passed to LoadProjectDocument. The same progress presenter instance is shared.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public class OpenProjectCommandVer2 : OpenProjectCommand
{
    public IDynamicInOutProxy DynamicInOutProxy { get; }

    public OpenProjectCommandVer2(OpenProjectCommand command, IDynamicInOutProxy dynamicInOutProxy) : base(
        command.StorageFormat,
        command.FileName,
        command.MessageStreamOut,
        command.LoadVisualizationModuleService,
        command.SerializationPresenter,
        command.ProgressPresenter)
    {
        DynamicInOutProxy = dynamicInOutProxy;
    }
}
