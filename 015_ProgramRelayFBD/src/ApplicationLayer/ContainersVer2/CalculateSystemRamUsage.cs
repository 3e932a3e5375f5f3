using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Sizes the system RAM a program needs and reserves it on the program's generator, as
    /// <see cref="CalculateSystemRetainUsage"/> does for the system retain memory; does nothing when
    /// the device has no system RAM.
    /// </summary>
    public sealed class CalculateSystemRamUsage
    {
        /// <summary>
        /// Every additional variable kept in the system RAM takes its place there, in address
        /// order.
        /// </summary>
        public void CalculateByVariables(IVariableInfoRepository variableRepo, ProgramCode program, IMappingParameterRepository mappingParameterRepo)
        {
            var deviceDescription = program.Generator.DeviceDescription;
            if (IsSystemRamNotDefined(deviceDescription))
            {
                return;
            }

            var alignment = deviceDescription.Architecture.Alignment;
            var size = 0;
            foreach (var realVariable in variableRepo.GetAdditionalVariables()
                .Where(item => item.StorageType == StorageType.SystemRam)
                .Select(item => item.GetRealVariable(program))
                .OrderBy(item => item.Address))
            {
                var valueSize = Architecture.SizeOf(realVariable.Template.ValueType);
                size += Bingo.GetPadding(size, valueSize, alignment) + valueSize;
            }

            ReserveMemoryBlock(size, program, alignment);
        }

        /// <summary>
        /// One block per extension module: the initial size of each of its containers, each padded
        /// on its own to the module's alignment.
        /// </summary>
        public void CalculateByExtensionModules(IEnumerable<DeviceExtensionModel> extensionModuleModels, ProgramCode program)
        {
            if (IsSystemRamNotDefined(program.Generator.DeviceDescription))
            {
                return;
            }

            foreach (var deviceDescription in extensionModuleModels.Select(item => item.DeviceDescription))
            {
                var alignment = deviceDescription.Architecture.Alignment;
                var size = deviceDescription.DeviceFamily.ContainerDescriptions
                    .Sum(item => item.InitialSystemRamValue + Bingo.GetPadding(0, item.InitialSystemRamValue, alignment));
                ReserveMemoryBlock(size, program, alignment);
            }
        }

        /// <summary>
        /// The relay as Modbus master keeps the registers of every variable it polls: one block
        /// per slave device, two bytes a register.
        /// </summary>
        public void CalculateByMasterModbus(RemoteSlaveDeviceRepository remoteSlaveDeviceRepository, ProgramCode program)
        {
            var deviceDescription = program.Generator.DeviceDescription;
            if (IsSystemRamNotDefined(deviceDescription))
            {
                return;
            }

            foreach (var slaveDevice in remoteSlaveDeviceRepository.GetAll())
            {
                var size = slaveDevice.GetDeviceVariables().Sum(item => item.GetRegisterCount() * 2);
                ReserveMemoryBlock(size, program, deviceDescription.Architecture.Alignment);
            }
        }

        private static bool IsSystemRamNotDefined(DeviceDescription deviceDescription)
        {
            return deviceDescription.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.SystemRam);
        }

        private static void ReserveMemoryBlock(int size, ProgramCode program, int alignment)
        {
            program.Generator.ReserveMemoryBlock(StorageType.SystemRam, size + Bingo.GetPadding(size, alignment, alignment));
        }
    }
}
