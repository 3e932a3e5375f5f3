/*
 * Extends an open-project command with a dynamic in/out proxy.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.ProjectSerialization
{
    using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

    public class OpenProjectCommandVer2 : OpenProjectCommand
    {
        public IDynamicInOutProxy DynamicInOutProxy { get; }

        /// <summary>
        /// Copies the source command's storage format, file name, message stream, visualization
        /// loader, serialization presenter and progress presenter through the base constructor,
        /// then adds the proxy.
        /// </summary>
        public OpenProjectCommandVer2(OpenProjectCommand command, IDynamicInOutProxy dynamicInOutProxy)
            : base(command.StorageFormat, command.FileName, command.MessageStreamOut, command.LoadVisualizationModuleService, command.SerializationPresenter, command.ProgressPresenter)
        {
            DynamicInOutProxy = dynamicInOutProxy;
        }
    }
}
