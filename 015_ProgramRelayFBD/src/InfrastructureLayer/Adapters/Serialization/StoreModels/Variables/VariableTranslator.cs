/*
 * Maps each concrete variable info type to its store model and back with a type switch, going
 * through a snapshot for every kind except the empty variable. It also converts variable getter
 * type names to small integer codes and back. Any type or code that is not listed throws
 * NotSupportedException, so adding a variable kind means adding a case to both From and To.
 */
using System;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

internal sealed class VariableTranslator
{
    #region Methods

    internal static BaseVariableInfo From(BaseVariableStoreModel storeModel)
    {
        return storeModel switch
        {
            StandardVariableStoreModel standardStoreModel => new VariableInfo(standardStoreModel.CreateVariableSnapshot()),
            NetworkVariableStoreModel networkStoreModel => new NetworkVariableInfo(networkStoreModel.CreateVariableSnapshot()),
            RemoteVariableStoreModel remoteNetworkModel => new RemoteNetworkVariableInfo(remoteNetworkModel.CreateVariableSnapshot()),
            EmptyVariableStoreModel => EmptyVariableInfo.Instance,
            ServiceVariableStoreModel svStoreModel => new ServiceVariableInfo(svStoreModel.CreateVariableSnapshot()),
            ArrayVariableStoreModel arrayStoreModel => new ArrayVariableInfo(arrayStoreModel.CreateVariableSnapshot()),
            ArrayElementVariableStoreModel arrayElemStoreModel => new ArrayElementVariableInfo(arrayElemStoreModel.CreateVariableSnapshot()),
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Inverse of ToVariableGetterType: 1 gives the full name of ClockVariableGetter and 2 gives
    /// that of ServiceLoraVariableGetter. The two methods must change together.
    /// </summary>
    internal static String FromVariableGetterType(Int32 type) => type switch
    {
        1 => typeof(ClockVariableGetter).FullName!,
        2 => typeof(ServiceLoraVariableGetter).FullName!,
        _ => throw new NotSupportedException($"VariableGetterType = {type}")
    };

    internal static BaseVariableStoreModel To(BaseVariableInfo variableInfo)
    {
        return variableInfo switch
        {
            VariableInfo standardVariableInfo => StandardVariableStoreModel.From(standardVariableInfo.CreateSnapshot()),
            NetworkVariableInfo networkVariableInfo => NetworkVariableStoreModel.From(networkVariableInfo.CreateSnapshot()),
            RemoteNetworkVariableInfo remoteNetworkVariableInfo => RemoteVariableStoreModel.From(remoteNetworkVariableInfo.CreateSnapshot()),
            EmptyVariableInfo => new EmptyVariableStoreModel(),
            ServiceVariableInfo serviceVariableInfo => ServiceVariableStoreModel.From(serviceVariableInfo.CreateSnapshot()),
            ArrayVariableInfo arrayVariableInfo => ArrayVariableStoreModel.From(arrayVariableInfo.CreateSnapshot()),
            ArrayElementVariableInfo arrayElemVariableInfo => ArrayElementVariableStoreModel.From(arrayElemVariableInfo.CreateSnapshot()),

            _ => throw new NotSupportedException(variableInfo.GetType().FullName)
        };
    }

    /// <summary>
    /// Compares full type names ordinally, so the match is exact and case-sensitive. For example,
    /// ClockVariableGetter's full name yields 1, and FromVariableGetterType(1) turns that back into
    /// the same string.
    /// </summary>
    internal static Int32 ToVariableGetterType(String type) => type switch
    {
        _ when String.Equals(type, typeof(ClockVariableGetter).FullName!, StringComparison.Ordinal) => 1,
        _ when String.Equals(type, typeof(ServiceLoraVariableGetter).FullName!, StringComparison.Ordinal) => 2,
        _ => throw new NotSupportedException(type)
    };

    #endregion
}
