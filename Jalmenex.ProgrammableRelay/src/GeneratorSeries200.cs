using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;
using Jalmenex.ProgrammableRelay.Series200;
using Jalmenex.ProgrammableRelay.WithoutContainers;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Generator of a series 200 device: its logic, the Modbus masters of its interfaces, its
    /// extension modules and the constant memory that holds their data.
    /// </summary>
    public sealed class GeneratorSeries200 : CompositeGenerator, IMasterModbusCollection
    {
        private readonly IUserInterfaceFacade _userInterfaceFacade;
        private readonly IReadOnlyList<DeviceDescription> _moduleDescriptions;

        /// <param name="moduleDescriptions">Description of each extension module of the project in
        /// the order of the modules; null for a module without one.</param>
        public GeneratorSeries200(GeneratorComponentsFactory components, IUserInterfaceFacade userInterfaceFacade,
            IEnumerable<DeviceDescription> moduleDescriptions, ManagerRam memoryManager)
            : base(components, memoryManager, userInterfaceFacade.GeneratorFacade)
        {
            _userInterfaceFacade = userInterfaceFacade;
            _moduleDescriptions = moduleDescriptions.ToList();
            GlobalVariableDictionary = new GlobalVariableDictionary(GeneratorLogic);
        }

        public ManagerConstantMemory ManagerConstantMemory { get; } = new ManagerConstantMemory();

        public GlobalVariableDictionary GlobalVariableDictionary { get; }

        /// <summary>
        /// Version of the handler of the program in the device, as its firmware names it.
        /// </summary>
        public int PrHandlerVersion { get; set; }

        public IEnumerable<MasterModbusInfo> GetMasterModbusCollection()
        {
            return _userInterfaceFacade.GetMasterModbusInfos(this);
        }

        /// <summary>
        /// The screens of the device, from the root object down, go into the constant memory in
        /// the form that the device reads.
        /// </summary>
        public void SetVisualRoot(IVisualObject visualObject)
        {
            using (var stream = new MemoryStream())
            {
                visualObject.BuildToMemory(stream);
                ManagerConstantMemory.Write(stream.ToArray());
            }
        }

        public IEnumerable<ExtensionModuleInfo> GetDeviceModules()
        {
            return _userInterfaceFacade.GetDeviceModuleInfos(DeviceDescription, _moduleDescriptions.Where(item => item != null), this);
        }
    }
}
