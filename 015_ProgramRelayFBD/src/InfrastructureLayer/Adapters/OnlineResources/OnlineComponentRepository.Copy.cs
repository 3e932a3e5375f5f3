/*
 * Holds online component entities in memory, split by kind into four dictionaries, and finds them
 * from a component's metadata. It uses the same UniqueId, ModificationId and ModificationLabel
 * keys as the metadata repository, so a metadata object and its online entity can each locate the
 * other. Store dispatches on the entity's runtime type, while ContainsByMetaData and
 * LoadByMetaData dispatch on the metadata's type. Single items cannot be removed; Clear empties
 * all four dictionaries.
 */
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class OnlineComponentRepository : IOnlineComponentRepository
{
    /// <summary>
    /// Macros are keyed by UniqueId and then by ModificationId, so every modification of a macro is
    /// kept side by side.
    /// </summary>
    private readonly Dictionary<Guid, Dictionary<Guid, OnlineMacro>> _onlineMacros;
    private readonly Dictionary<Guid, OnlineLibraryNetDevice> _onlineDevices;
    private readonly Dictionary<Guid, OnlineStFunction> _onlineFunctions;
    private readonly Dictionary<Guid, OnlineStFunctionBlock> _onlineFunctionBlocks;

    public OnlineComponentRepository()
    {
        _onlineMacros = new Dictionary<Guid, Dictionary<Guid, OnlineMacro>>();
        _onlineDevices = new Dictionary<Guid, OnlineLibraryNetDevice>();
        _onlineFunctions = new Dictionary<Guid, OnlineStFunction>();
        _onlineFunctionBlocks = new Dictionary<Guid, OnlineStFunctionBlock>();
    }

    public void Store(ComponentManagerOnlineEntity onlineComponent)
    {
        switch (onlineComponent)
        {
            case OnlineMacro onlineMacro:
            {
                // The first modification of a macro creates its inner dictionary.
                if (!_onlineMacros.ContainsKey(onlineMacro.UniqueId))
                {
                    _onlineMacros.Add(onlineMacro.UniqueId,
                        new Dictionary<Guid, OnlineMacro>());
                }

                // Add throws ArgumentException if the UniqueId and ModificationId pair is already
                // present, and the single-key Adds below do the same on a repeated key. Entity
                // types not matched here fall through and are ignored.
                _onlineMacros[onlineMacro.UniqueId].Add(onlineMacro.ModificationId, onlineMacro);
            }
                break;
            
            case OnlineLibraryNetDevice onlineDevice:
                _onlineDevices.Add(onlineDevice.UniqueId, onlineDevice);
                break;
            
            case OnlineStFunction onlineFunction:
                _onlineFunctions.Add(onlineFunction.ModificationLabel, onlineFunction);
                break;
            
            case OnlineStFunctionBlock onlineFunctionBlock:
                _onlineFunctionBlocks.Add(onlineFunctionBlock.ModificationLabel, onlineFunctionBlock);
                break;
        }
    }

    public void Clear()
    {
        _onlineMacros.Clear();
        _onlineDevices.Clear();
        _onlineFunctions.Clear();
        _onlineFunctionBlocks.Clear();
    }

    /// <summary>
    /// A macro matches only when both its UniqueId and its ModificationId are stored, while the
    /// other kinds check one key. Metadata of any other type throws InvalidOperationException.
    /// </summary>
    public bool ContainsByMetaData(ComponentMetaDataBase metaData)
    {
        return metaData switch
        {
            MacroMetaData macroMetaData => _onlineMacros.ContainsKey(macroMetaData.UniqueId)
                                           && _onlineMacros[macroMetaData.UniqueId].ContainsKey(
                                               macroMetaData.ModificationId),
            DeviceMetaData deviceMetaData => _onlineDevices.ContainsKey(deviceMetaData.UniqueId),
            FunctionMetaData functionMetaData => _onlineFunctions.ContainsKey(functionMetaData.ModificationLabel),
            FunctionBlockMetaData functionBlockMetaData => _onlineFunctionBlocks.ContainsKey(
                functionBlockMetaData.ModificationLabel),
            _ => throw new InvalidOperationException()
        };
    }

    /// <summary>
    /// Uses the same keys as ContainsByMetaData, but a missing key throws KeyNotFoundException, so
    /// callers should check first.
    /// </summary>
    public ComponentManagerOnlineEntity LoadByMetaData(ComponentMetaDataBase metaData)
    {
        return metaData switch
        {
            MacroMetaData macroMetaData => _onlineMacros[macroMetaData.UniqueId][macroMetaData.ModificationId],
            DeviceMetaData deviceMetaData => _onlineDevices[deviceMetaData.UniqueId],
            FunctionMetaData functionMetaData => _onlineFunctions[functionMetaData.ModificationLabel],
            FunctionBlockMetaData functionBlockMetaData => _onlineFunctionBlocks[
                functionBlockMetaData.ModificationLabel],
            _ => throw new InvalidOperationException()
        };
    }
}
