/*
 * Adapts a GeneratorSeries200 to several builder interfaces by forwarding each call to it:
 * variable offsets, RAM reservation, constant-memory writes, device modules and the visual root.
 * The system, visualization and ROM reservations throw NotSupportedException instead of reaching
 * the generator. Variable lookup by id goes to the variable source rather than the generator,
 * scoped to the program given at construction.
 */
using System;
using System.Collections.Generic;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures.MasterModbusStructures;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    public sealed class BuilderFacade: ISeries200BuilderFacade
    {
        readonly ProgramCode _program;
        readonly GeneratorSeries200 _generatorSeries200;
        readonly IVariableSource _managerVariables;

        /// <summary>
        /// Leaves all three fields null; the null check in GetMasterModbusCollection is the only
        /// guard against an instance made this way.
        /// </summary>
        internal BuilderFacade()
        {
        }

        public BuilderFacade(ProgramCode program, GeneratorSeries200 compositeGenerator, IVariableSource managerVariables)
        {
            _program = program;
            // Only the generator is checked here; a null program or variable source surfaces only
            // when GetVariable runs.
            _generatorSeries200 = compositeGenerator ?? throw new ArgumentNullException(nameof(compositeGenerator));
            _managerVariables = managerVariables;
        }

        #region ILibraryService members

        public int GetGlobalVariableOffset(IRealVariable variable)
        {
            return _generatorSeries200.GlobalVariableDictionary.GetOffset(variable);
        }

        public IEnumerable<MasterModbusInfo> GetMasterModbusCollection()
        {
            IMasterModbusCollection collection = _generatorSeries200;
            if (collection is null)
            {
                yield break;
            }

            // This method is an iterator, so nothing here runs until a caller enumerates the
            // result; Analyze is then called on each entry, with this facade as its argument.
            foreach (MasterModbusInfo masterModbusInfo in collection.GetMasterModbusCollection())
            {
                masterModbusInfo.Analyze(this);
            }
        }
        #endregion

        #region IMemoryManager

        public void ReserveRamMemoryBlock(int size)
        {
            _generatorSeries200.ReserveMemoryBlock(StorageType.Ram, size);
        }
        #endregion

        #region not supported


        /// <summary>
        /// For this series only RAM blocks can be reserved, so system, visualization and ROM
        /// reservation requests must not be sent here.
        /// </summary>
        public void ReserveSystemRamMemoryBlock(int size)
        {
            throw new NotSupportedException();
        }

        public void ReserveVisualizationRamMemoryBlock(int size)
        {
            throw new NotSupportedException();
        }

        public void ReserveRomMemoryBlock(int size)
        {
            throw new NotSupportedException();
        }

        public void ReserveVisualizationResourcesRomMemoryBlock(int size)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ISeries200BuilderFacade

        public void Write(IList<byte> data)
        {
            _generatorSeries200.ManagerConstantMemory.Write(data);
        }

        public uint GetLastId() => _generatorSeries200.ManagerConstantMemory.GetLastId();
        #endregion

        #region IDeviceModuleCollection

        public IEnumerable<ExtensionModuleInfo> GetDeviceModules()
        {
            return _generatorSeries200.GetDeviceModules();
        }
        #endregion

        #region IVisualConfigurableTarget

        public void SetVisualRoot(IVisualObject visualObject)
        {
            _generatorSeries200.SetVisualRoot(visualObject);
        }
        #endregion

        public IRealVariable GetVariable(Guid idVariable)
        {
            // The program passed to the constructor sets the scope in which the variable source
            // resolves the id.
            return _managerVariables.GetVariable(idVariable, _program);
        }
    }
}
