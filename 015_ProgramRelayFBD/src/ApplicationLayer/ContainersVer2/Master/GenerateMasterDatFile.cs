using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Writes the data file of the master Modbus container, named after the container in the device
/// folder: one request line per variable that the master polls or writes, joined by ':' as the
/// number of the slave device (its catalog), the read function, the write function, the register,
/// the register count, the bit, the address of the variable's node in the container and I for a
/// node the master writes to the device or O for one it reads from it, numbers in hex. A device
/// without a master container gets no file.
/// </summary>
internal sealed class GenerateMasterDatFile
{
    private readonly IWriteToFileService _writeToFileService;

    public GenerateMasterDatFile(IWriteToFileService writeToFileService)
    {
        _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
    }

    /// <summary>
    /// Variables of a device that has no catalog, or that have no node, are not requested.
    /// </summary>
    public Task Generate(IRemoteSlaveDeviceRepository deviceModelRepository, IContainerRepository containerRepository,
        IMasterContainerNodeRepository masterContainerNodeRepository, IVariableInfoRepository variableInfoRepository,
        IDeviceDescriptionRepository deviceDescriptionRepository, NodeCatalogByDevice[] catalogs)
    {
        var container = containerRepository.LoadContainersBySpecification(MasterModbusContainerSpecification.Instance).SingleOrDefault();
        if (container == null)
        {
            return Task.FromResult(0);
        }

        var deviceNumbers = catalogs.Select((catalog, index) => (catalog.DeviceId, Number: index + 1)).ToDictionary(item => item.DeviceId, item => item.Number);
        var lines = new List<string>();
        foreach (var variable in variableInfoRepository.GetRemoteNetworkVariables())
        {
            var model = variable.VariableModel;
            var device = deviceModelRepository.GetAll().FirstOrDefault(item => ReferenceEquals(item, model.DeviceModelInfo));
            var node = masterContainerNodeRepository.GetByRemoteVariable(variable);
            if (device == null || node == null || !deviceNumbers.TryGetValue(device.UniqueId, out var deviceNumber))
            {
                continue;
            }

            lines.Add(string.Join(":",
                Hex(deviceNumber), Hex((int)model.ReadFunction), Hex((int)model.WriteFunction), Hex(model.Register),
                Hex(model.GetRegisterCount()), Hex(model.Bit), Hex(node.VariableAddress), node.IsInput ? "I" : "O"));
        }

        return _writeToFileService.WriteAsync(lines, Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, container.Name + ".dat"));

        static string Hex(long value) => value.ToString("X", CultureInfo.InvariantCulture);
    }
}
