using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Writes the data file of the router container (Ugm): one route line per slave device of the
/// project, as <see cref="MasterUgmPacker"/> forms them, named after the container in the device
/// folder. A device without a router container gets no file.
/// </summary>
internal sealed class GenerateUgmDatFile
{
    private readonly IRemoteSlaveDeviceRepository _deviceModelRepository;
    private readonly IWriteToFileService _writeToFileService;
    private readonly IContainerRepository _containerRepository;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    public GenerateUgmDatFile(IRemoteSlaveDeviceRepository deviceModelRepository, IWriteToFileService writeToFileService,
        IContainerRepository containerRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _deviceModelRepository = deviceModelRepository ?? throw new ArgumentNullException(nameof(deviceModelRepository));
        _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
        _containerRepository = containerRepository ?? throw new ArgumentNullException(nameof(containerRepository));
        _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
    }

    public Task Generate()
    {
        var container = _containerRepository.LoadContainersBySpecification(UgmContainerSpecification.Instance).SingleOrDefault();
        if (container == null)
        {
            return Task.FromResult(0);
        }

        var routes = new MasterUgmPacker().PackRoutes(_deviceModelRepository.GetAll(), _deviceDescriptionRepository.LoadMainDeviceFamily().DeviceInterfaces).ToList();
        return _writeToFileService.WriteAsync(routes, Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, container.Name + ".dat"));
    }
}
