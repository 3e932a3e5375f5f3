/*
 * Holds component metadata in memory, in four dictionaries split by kind, so it can be found from
 * an online component entity that carries the same identifiers. Store and Remove dispatch on the
 * metadata's runtime type, while ContainsByOnlineComponent and LoadByOnlineComponent dispatch on
 * the online entity's type and read the matching dictionary with the matching key. Macros are
 * keyed twice, by UniqueId and then ModificationId, so several modifications of one macro can be
 * stored together. Devices are keyed by UniqueId, and functions and function blocks by
 * ModificationLabel. Callers should check ContainsByOnlineComponent before loading, since a
 * missing key makes the load throw.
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
using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public class ComponentMetaDataRepository : IComponentMetaDataRepository
{
    /// <summary>
    /// The outer key is the macro's UniqueId and the inner key its ModificationId. Remove drops an
    /// outer entry once its inner dictionary is empty, so an outer key means at least one
    /// modification is stored.
    /// </summary>
    private readonly Dictionary<Guid, Dictionary<Guid, MacroMetaData>> _libraryMacros;
    private readonly Dictionary<Guid, DeviceMetaData> _libraryDevices;
    private readonly Dictionary<Guid, FunctionMetaData> _libraryFunctions;
    private readonly Dictionary<Guid, FunctionBlockMetaData> _libraryFunctionBlocks;

    public ComponentMetaDataRepository()
    {
        _libraryMacros = new Dictionary<Guid, Dictionary<Guid, MacroMetaData>>();
        _libraryDevices = new Dictionary<Guid, DeviceMetaData>();
        _libraryFunctions = new Dictionary<Guid, FunctionMetaData>();
        _libraryFunctionBlocks = new Dictionary<Guid, FunctionBlockMetaData>();
   }


    public void Store(ComponentMetaDataBase metaData)
    {
        // Metadata of a type not matched below falls through without a default case and is
        // ignored.
        switch (metaData)
        {
            case MacroMetaData macroMetaData:
            {
                // The first modification of a macro creates its inner dictionary, and later
                // modifications with the same UniqueId join it.
                if (!_libraryMacros.ContainsKey(macroMetaData.UniqueId))
                {
                    _libraryMacros.Add(macroMetaData.UniqueId,
                        new Dictionary<Guid, MacroMetaData>());
                }

                // Dictionary.Add throws ArgumentException if this UniqueId and ModificationId pair
                // is already stored, and the single-key Adds below do the same on a repeated key.
                _libraryMacros[macroMetaData.UniqueId].Add(macroMetaData.ModificationId, macroMetaData);
            }
                break;
            
            case DeviceMetaData deviceMetaData:
                _libraryDevices.Add(deviceMetaData.UniqueId, deviceMetaData);
                break;
            
            case FunctionMetaData functionMetaData:
                _libraryFunctions.Add(functionMetaData.ModificationLabel, functionMetaData);
                break;
            
            case FunctionBlockMetaData functionBlockMetaData:
                _libraryFunctionBlocks.Add(functionBlockMetaData.ModificationLabel, functionBlockMetaData);
                break;
        }
    }

    public void Remove(ComponentMetaDataBase metaData)
    {
        switch (metaData)
        {
            case MacroMetaData macroMetaData:
            {
                // An unknown macro leaves nothing to remove, so the call does nothing. Missing
                // keys for the other kinds are also ignored, because Dictionary.Remove just
                // returns false.
                if (!_libraryMacros.ContainsKey(macroMetaData.UniqueId))
                    break;
             
                _libraryMacros[macroMetaData.UniqueId].Remove(macroMetaData.ModificationId);
                // For example, with U holding {M1, M2}, removing M1 leaves {M2}. Removing M2
                // empties the inner dictionary, U is removed, and ContainsKey(U) becomes false.
                if (_libraryMacros[macroMetaData.UniqueId].Count == 0)
                    _libraryMacros.Remove(macroMetaData.UniqueId);
            }
                break;
            
            case DeviceMetaData deviceMetaData:
                _libraryDevices.Remove(deviceMetaData.UniqueId);
                break;
            
            case FunctionMetaData functionMetaData:
                _libraryFunctions.Remove(functionMetaData.ModificationLabel);
                break;
            
            case FunctionBlockMetaData functionBlockMetaData:
                _libraryFunctionBlocks.Remove(functionBlockMetaData.ModificationLabel);
                break;
        }
    }
    
    public void Clear()
    {
        _libraryMacros.Clear();
        _libraryDevices.Clear();
        _libraryFunctions.Clear();
        _libraryFunctionBlocks.Clear();
    }

    /// <summary>
    /// Returns true when the entity's key is stored in the dictionary for its kind, and a macro
    /// needs both its UniqueId and its ModificationId present. Any entity type other than the four
    /// listed throws InvalidOperationException.
    /// </summary>
    public bool ContainsByOnlineComponent(ComponentManagerOnlineEntity onlineComponent)
    {
        return onlineComponent switch
        {
            OnlineMacro onlineMacro => _libraryMacros.ContainsKey(onlineMacro.UniqueId)
                                       && _libraryMacros[onlineMacro.UniqueId].ContainsKey(
                                           onlineMacro.ModificationId),
            OnlineLibraryNetDevice onlineDevice => _libraryDevices.ContainsKey(onlineDevice.UniqueId),
            OnlineStFunction onlineFunction => _libraryFunctions.ContainsKey(onlineFunction.ModificationLabel),
            OnlineStFunctionBlock onlineStFunctionBlock => _libraryFunctionBlocks.ContainsKey(
                onlineStFunctionBlock.ModificationLabel),
            _ => throw new InvalidOperationException()
        };
    }

    /// <summary>
    /// Uses the same keys as ContainsByOnlineComponent, but an absent key throws
    /// KeyNotFoundException instead of returning null. Unlisted entity types throw
    /// InvalidOperationException.
    /// </summary>
    public ComponentMetaDataBase LoadByOnlineComponent(ComponentManagerOnlineEntity onlineComponent)
    {
        return onlineComponent switch
        {
            OnlineMacro onlineMacro => _libraryMacros[onlineMacro.UniqueId][onlineMacro.ModificationId],
            OnlineLibraryNetDevice onlineDevice => _libraryDevices[onlineDevice.UniqueId],
            OnlineStFunction onlineFunction => _libraryFunctions[onlineFunction.ModificationLabel],
            OnlineStFunctionBlock onlineStFunctionBlock => _libraryFunctionBlocks[
                onlineStFunctionBlock.ModificationLabel],
            _ => throw new InvalidOperationException()
        };
    }
}
