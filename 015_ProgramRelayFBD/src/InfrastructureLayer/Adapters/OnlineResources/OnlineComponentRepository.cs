/*
 * Holds online component entities in memory so they can be found again by their metadata. Store
 * sorts each entity by its runtime type into one of five dictionaries. ContainsByMetaData and
 * LoadByMetaData map each metadata type to the matching dictionary and key, and Clear empties all
 * five. Macros and visualization styles are kept per UniqueId with one entry per ModificationId,
 * so several modifications of one component can coexist. Devices, functions and function blocks
 * hold a single entry per key. LoadByMetaData indexes directly, so callers check
 * ContainsByMetaData first.
 */
using ProgramRelayFBD.DomainLayer.OnlineResources;
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using Jalmenex.DeviceTemplates.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents;
using ProgramRelayFBD.DomainLayer.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class OnlineComponentRepository : IOnlineComponentRepository
    {
        #region Fields
        /// <summary>
        /// Outer key is the macro's UniqueId and inner key its ModificationId; the inner dictionary
        /// is created on the first Store for that UniqueId.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid,OnlineMacro>> _onlineMacros;
        /// <summary>
        /// One device per UniqueId; Dictionary.Add throws if a second device with the same UniqueId
        /// is stored.
        /// </summary>
        private readonly Dictionary<Guid, OnlineLibraryNetDevice> _onlineDevices;
        /// <summary>
        /// Functions and function blocks are keyed by ModificationLabel, not UniqueId, and both
        /// lookup methods use that same key.
        /// </summary>
        private readonly Dictionary<Guid, OnlineStFunction> _onlineFunctions;
        private readonly Dictionary<Guid, OnlineStFunctionBlock> _onlineFunctionBlocks;
        /// <summary>
        /// Same two-level layout as the macro store; ExternalComponentMetaData lookups resolve
        /// against this dictionary.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, OnlineVisualizationStyle>> _onlineStyles;
        #endregion

        #region ctor
        public OnlineComponentRepository()
        {
            _onlineMacros =
                new Dictionary<Guid, Dictionary<Guid, OnlineMacro>>();
            _onlineDevices =
                new Dictionary<Guid, OnlineLibraryNetDevice>();
            _onlineFunctions =
                new Dictionary<Guid, OnlineStFunction>();
            _onlineFunctionBlocks =
                new Dictionary<Guid, OnlineStFunctionBlock>();
            _onlineStyles =
                new Dictionary<Guid, Dictionary<Guid, OnlineVisualizationStyle>>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Tests the entity's type in the order below and stores it under that type's key; an
        /// entity of none of the five types returns without being stored.
        /// </summary>
        public void Store(ComponentManagerOnlineEntity onlineComponent)
        {
            if (onlineComponent is OnlineMacro onlineMacro)
            {
                if (!_onlineMacros.ContainsKey(onlineMacro.UniqueId))
                {
                    _onlineMacros.Add(onlineMacro.UniqueId, new Dictionary<Guid,OnlineMacro>());
                }
                // Dictionary.Add throws ArgumentException if this UniqueId already has an entry
                // for this ModificationId, so storing the same modification again fails instead of
                // overwriting it.
                _onlineMacros[onlineMacro.UniqueId].Add(onlineMacro.ModificationId, onlineMacro);
                return;
            }
            if (onlineComponent is OnlineLibraryNetDevice onlineLibraryNetDevice)
            {
                _onlineDevices.Add(onlineLibraryNetDevice.UniqueId, onlineLibraryNetDevice);
                return;
            }
            if (onlineComponent is OnlineStFunction onlineFunction)
            {
                _onlineFunctions.Add(onlineFunction.ModificationLabel, onlineFunction);
                return;
            }
            if (onlineComponent is OnlineStFunctionBlock onlineFunctionBlock)
            {
                _onlineFunctionBlocks.Add(onlineFunctionBlock.ModificationLabel, onlineFunctionBlock);
                return;
            }
            if (onlineComponent is OnlineVisualizationStyle onlineStyle)
            {
                if (!_onlineStyles.ContainsKey(onlineStyle.UniqueId))
                {
                    _onlineStyles.Add(onlineStyle.UniqueId, new Dictionary<Guid, OnlineVisualizationStyle>());
                }
                _onlineStyles[onlineStyle.UniqueId].Add(onlineStyle.ModificationId, onlineStyle);
                return;
            }
        }

        public void Clear()
        {
            _onlineMacros.Clear();
            _onlineDevices.Clear();
            _onlineFunctions.Clear();
            _onlineFunctionBlocks.Clear();
            _onlineStyles.Clear();
        }

        /// <summary>
        /// For macros and styles, the &amp;&amp; short-circuit checks the outer key before
        /// indexing, so the inner lookup cannot throw. Both UniqueId and ModificationId must match:
        /// a stored macro with another ModificationId under the same UniqueId gives false. Metadata
        /// of any other type throws InvalidOperationException.
        /// </summary>
        public bool ContainsByMetaData(ComponentMetaDataBase metaData)
        {
            return metaData switch
            {
                MacroMetaData macroMetaData => _onlineMacros.ContainsKey(macroMetaData.UniqueId) && _onlineMacros[macroMetaData.UniqueId].ContainsKey(macroMetaData.ModificationId),
                DeviceMetaData deviceMetaData => _onlineDevices.ContainsKey(deviceMetaData.UniqueId),
                FunctionMetaData functionMetaData => _onlineFunctions.ContainsKey(functionMetaData.ModificationLabel),
                FunctionBlockMetaData functionBlockMetaData => _onlineFunctionBlocks.ContainsKey(functionBlockMetaData.ModificationLabel),
                ExternalComponentMetaData externalComponentMetaData => _onlineStyles.ContainsKey(externalComponentMetaData.UniqueId) && _onlineStyles[externalComponentMetaData.UniqueId].ContainsKey(externalComponentMetaData.ModificationId),
                _ => throw new InvalidOperationException(),
            };
        }

        /// <summary>
        /// Uses the same keys as ContainsByMetaData but indexes directly, so a missing key throws
        /// KeyNotFoundException and an unknown metadata type throws InvalidOperationException.
        /// </summary>
        public ComponentManagerOnlineEntity LoadByMetaData(ComponentMetaDataBase metaData)
        {
            return metaData switch
            {
                MacroMetaData macroMetaData => _onlineMacros[macroMetaData.UniqueId][macroMetaData.ModificationId],
                DeviceMetaData deviceMetaData => _onlineDevices[deviceMetaData.UniqueId],
                FunctionMetaData functionMetaData => _onlineFunctions[functionMetaData.ModificationLabel],
                FunctionBlockMetaData functionBlockMetaData => _onlineFunctionBlocks[functionBlockMetaData.ModificationLabel],
                ExternalComponentMetaData externalComponentMetaData => _onlineStyles[externalComponentMetaData.UniqueId][externalComponentMetaData.ModificationId],
                _ => throw new InvalidOperationException(),
            };
        }
        #endregion
    }
}
