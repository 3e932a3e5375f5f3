/*
 * Holds the metadata of library components in memory, in five dictionaries: macros, network
 * devices, ST functions, ST function blocks and visualization styles. Store and Remove pick the
 * dictionary from the metadata's runtime type. ContainsByOnlineComponent and LoadByOnlineComponent
 * pick it from the online component's type and look up the same keys. Load indexes directly, so
 * callers should check Contains first. Macros and styles are kept per unique id and then per
 * modification id, so several modifications of one component can be stored side by side.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using ProgramRelayFBD.DomainLayer.Macroes;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ILocalMetaDataRepository = ProgramRelayFBD.DomainLayer.OnlineResources.IComponentMetaDataRepository;
using GeneralOnlineComponent = Jalmenex.General.OnlineDescriptions.ComponentManagerOnlineEntity;
using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public class ComponentMetaDataRepository : ILocalMetaDataRepository
    {
		#region Public Constructors

		public ComponentMetaDataRepository()
		{
			_libraryMacros = new Dictionary<Guid, Dictionary<Guid, MacroMetaData>>();
			_libraryDevices = new Dictionary<Guid, DeviceMetaData>();
			_libraryFunctions = new Dictionary<Guid, FunctionMetaData>();
			_libraryFunctionBlocks = new Dictionary<Guid, FunctionBlockMetaData>();
			_libraryStyles = new Dictionary<Guid, Dictionary<Guid, ExternalComponentMetaData>>();
		}

		#endregion Public Constructors

		#region Public Methods

		/// <summary>
		/// Metadata of a type outside the five branches is ignored without error. Each branch uses
		/// Dictionary.Add, so storing a key that is already present throws ArgumentException rather
		/// than replacing the entry.
		/// </summary>
		public void Store(ComponentMetaDataBase metaData)
		{
			if (metaData is MacroMetaData macro)
			{
				// The inner dictionary for a unique id is created on first use, and later
				// modifications of the same macro are added beside the earlier ones.
				if (!_libraryMacros.ContainsKey(macro.UniqueId))
				{
					_libraryMacros.Add(macro.UniqueId, new Dictionary<Guid, MacroMetaData>());
				}

				_libraryMacros[macro.UniqueId].Add(macro.ModificationId, macro);
			}
			else if (metaData is DeviceMetaData device)
			{
				_libraryDevices.Add(device.UniqueId, device);
			}
			else if (metaData is FunctionMetaData function)
			{
				// Functions and function blocks are keyed by modification label alone, so two
				// entries of the same kind need different labels.
				_libraryFunctions.Add(function.ModificationLabel, function);
			}
			else if (metaData is FunctionBlockMetaData function_block)
			{
				_libraryFunctionBlocks.Add(function_block.ModificationLabel, function_block);
			}
			else if (metaData is ExternalComponentMetaData style)
			{
				if (!_libraryStyles.ContainsKey(style.UniqueId))
				{
					_libraryStyles.Add(style.UniqueId, new Dictionary<Guid, ExternalComponentMetaData>());
				}

				_libraryStyles[style.UniqueId].Add(style.ModificationId, style);
			}
		}

		/// <summary>
		/// Removing something that is not stored does nothing, and unknown metadata types are
		/// ignored.
		/// </summary>
		public void Remove(ComponentMetaDataBase metaData)
		{
			if (metaData is MacroMetaData macro)
			{
				if (_libraryMacros.ContainsKey(macro.UniqueId))
				{
					_libraryMacros[macro.UniqueId].Remove(macro.ModificationId);

					// Dropping the emptied inner dictionary keeps the outer key meaning "at least
					// one modification is stored", which the first check in
					// ContainsByOnlineComponent relies on.
					if (_libraryMacros[macro.UniqueId].Count == 0)
					{
						_libraryMacros.Remove(macro.UniqueId);
					}
				}
			}
			else if (metaData is DeviceMetaData device)
			{
				_libraryDevices.Remove(device.UniqueId);
			}
			else if (metaData is FunctionMetaData function)
			{
				_libraryFunctions.Remove(function.ModificationLabel);
			}
			else if (metaData is FunctionBlockMetaData function_block)
			{
				_libraryFunctionBlocks.Remove(function_block.ModificationLabel);
			}
			else if (metaData is ExternalComponentMetaData style)
			{
				if (_libraryStyles.ContainsKey(style.UniqueId))
				{
					_libraryStyles[style.UniqueId].Remove(style.ModificationId);

					if (_libraryStyles[style.UniqueId].Count == 0)
					{
						_libraryStyles.Remove(style.UniqueId);
					}
				}
			}
		}

        public void Clear()
        {
            _libraryMacros.Clear();
            _libraryDevices.Clear();
            _libraryFunctions.Clear();
            _libraryFunctionBlocks.Clear();
            _libraryStyles.Clear();
        }

        /// <summary>
        /// A macro or style matches only when both its unique id and its modification id are
        /// stored. An unhandled component type throws InvalidOperationException instead of
        /// returning false.
        /// </summary>
        public bool ContainsByOnlineComponent(GeneralOnlineComponent onlineComponent)
		{
			return onlineComponent switch
			{
				OnlineMacro macro => _libraryMacros.ContainsKey(macro.UniqueId) && _libraryMacros[macro.UniqueId].ContainsKey(macro.ModificationId),
				OnlineLibraryNetDevice netDevice => _libraryDevices.ContainsKey(netDevice.UniqueId),
				OnlineStFunction function => _libraryFunctions.ContainsKey(function.ModificationLabel),
				OnlineStFunctionBlock functionBlock => _libraryFunctionBlocks.ContainsKey(functionBlock.ModificationLabel),
				OnlineVisualizationStyle style => _libraryStyles.ContainsKey(style.UniqueId) && _libraryStyles[style.UniqueId].ContainsKey(style.ModificationId),
				_ => throw new InvalidOperationException(),
			};
		}

		/// <summary>
		/// Indexes the dictionaries directly, so a component that ContainsByOnlineComponent reports
		/// as absent makes this throw KeyNotFoundException.
		/// </summary>
		public ComponentMetaDataBase LoadByOnlineComponent(GeneralOnlineComponent onlineComponent)
		{
			return onlineComponent switch 
			{
				OnlineMacro macro => _libraryMacros[macro.UniqueId][macro.ModificationId],
				OnlineLibraryNetDevice netDevice => _libraryDevices[netDevice.UniqueId],
				OnlineStFunction function => _libraryFunctions[function.ModificationLabel],
				OnlineStFunctionBlock functionBlock => _libraryFunctionBlocks[functionBlock.ModificationLabel],
				OnlineVisualizationStyle style => _libraryStyles[style.UniqueId][style.ModificationId],
				_ => throw new InvalidOperationException(),
			};
		}

		#endregion Public Methods

		#region Private Fields

		/// <summary>
		/// The outer key is the macro's unique id and the inner key is its modification id;
		/// _libraryStyles uses the same layout.
		/// </summary>
		private readonly Dictionary<Guid, Dictionary<Guid, MacroMetaData>> _libraryMacros;
		private readonly Dictionary<Guid, DeviceMetaData> _libraryDevices;
		private readonly Dictionary<Guid, FunctionMetaData> _libraryFunctions;
		private readonly Dictionary<Guid, FunctionBlockMetaData> _libraryFunctionBlocks;
		private readonly Dictionary<Guid, Dictionary<Guid, ExternalComponentMetaData>> _libraryStyles;

		#endregion Private Fields
	}
}
