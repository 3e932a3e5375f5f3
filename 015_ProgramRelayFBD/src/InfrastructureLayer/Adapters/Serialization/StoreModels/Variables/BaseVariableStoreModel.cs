/*
 * Maps each kind of variable snapshot to a flat store model and back. Each store model keeps a
 * nested VariableStoreModel for the common variable data, filled by VariableStoreModel.From and
 * rebuilt by its CreateVariableSnapshot before the kind-specific fields are added. Enum values are
 * stored as plain integers and converted back with Enum.ToObject. The Discriminator overrides
 * return a different constant for each variable kind here, 1 through 7. The array kinds use two
 * helper models, ArrayTypeStoreModel and ArrayRangeStoreModel, which follow the same From and
 * Create pattern without a discriminator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalmenex.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    /// <summary>
    /// Holds a named variable with a retain flag and a data type, where the type travels as the
    /// integer value of VariableType.
    /// </summary>
    public class StandardVariableStoreModel : BaseVariableStoreModel
    {
        public required VariableStoreModel VariableModel { get; init; }
        public required string Name { get; init; }
        public required bool IsRetain { get; init; }
        public required int DataType { get; init; }

        public override int Discriminator => 1;

        internal static StandardVariableStoreModel From(StandardVariableSnapshot snapshot)
        {
            return new StandardVariableStoreModel()
            {
                VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
                Name = snapshot.Name,
                IsRetain = snapshot.IsRetain,
                DataType = (int)snapshot.DataType,
            };
        }

        public StandardVariableSnapshot CreateVariableSnapshot()
        {
            // Enum.ToObject does not check that the number is a defined VariableType member, so a
            // stored integer outside the enum comes back as an undefined value instead of
            // throwing.
            var variableType = (VariableType)Enum.ToObject(typeof(VariableType), DataType);

            return new StandardVariableSnapshot(
                VariableModel.CreateVariableSnapshot(),
                Name,
                IsRetain,
                variableType);
        }
    }

    public class NetworkVariableStoreModel : BaseVariableStoreModel
    {
        public required VariableStoreModel VariableModel { get; init; }
        public required int DataType { get; init; }
        /// <summary>
        /// Carries the snapshot's VariableModelUId under this name; RemoteVariableStoreModel uses
        /// the same pairing.
        /// </summary>
        public required Guid VariableModelByModbus { get; init; }
        /// <summary>
        /// Nullable so that stored data without this value can still be read;
        /// CreateVariableSnapshot then treats the missing value as true.
        /// </summary>
        public required bool? IsRetain { get; init; }

        public override int Discriminator => 2;

        internal static NetworkVariableStoreModel From(NetworkVariableSnapshot snapshot)
        {
            return new NetworkVariableStoreModel()
            {
                VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
                VariableModelByModbus = snapshot.VariableModelUId,
                DataType = (int)snapshot.DataType,
                IsRetain = snapshot.IsRetain == true,
            };
        }

        public NetworkVariableSnapshot CreateVariableSnapshot()
        {
            return new NetworkVariableSnapshot(
                VariableModel.CreateVariableSnapshot(),
                VariableModelByModbus,
                (VariableType)Enum.ToObject(typeof(VariableType), DataType),
                IsRetain ?? true);
        }
    }

    /// <summary>
    /// Like the network model, but it carries a device group name and has no retain flag.
    /// </summary>
    public class RemoteVariableStoreModel : BaseVariableStoreModel
    {
        public required VariableStoreModel VariableModel { get; init; }
        public required int DataType { get; init; }
        public required Guid VariableModelByModbus { get; init; }
        public required string DeviceGroupName { get; init; }

        public override int Discriminator => 3;

        internal static RemoteVariableStoreModel From(RemoteVariableSnapshot snapshot)
        {
            return new RemoteVariableStoreModel()
            {
                VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
                DataType = (int)snapshot.DataType,
                VariableModelByModbus = snapshot.VariableModelUId,
                DeviceGroupName = snapshot.DeviceGroupName,
            };
        }

        public RemoteVariableSnapshot CreateVariableSnapshot()
        {
            return new RemoteVariableSnapshot(VariableModel.CreateVariableSnapshot(),
                VariableModelByModbus,
                 (VariableType)Enum.ToObject(typeof(VariableType), DataType),
                 DeviceGroupName);
        }
    }

    /// <summary>
    /// Flattens the nested DescriptionSnapshot into separate fields, so reading back must regroup
    /// them into a VariableDescriptionSnapshot.
    /// </summary>
    public class ServiceVariableStoreModel : BaseVariableStoreModel
    {
        public required VariableStoreModel VariableModel { get; init; }
        public required string Name { get; init; }
        public required string DisplayName { get; init; }
        public required string GroupName { get; init; }
        public required string Description { get; init; }
        public required int DataType { get; init; }
        public required bool IsReadOnly { get; init; }
        public required int VariableGetterType { get; init; }
        public required string VariableGetterArguments { get; init; }

        public override int Discriminator => 4;

        internal static ServiceVariableStoreModel From(ServiceVariableSnapshot snapshot)
        {
            return new ServiceVariableStoreModel()
            {
                VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
                Name = snapshot.DescriptionSnapshot.Name,
                DisplayName = snapshot.DescriptionSnapshot.DisplayName,
                GroupName = snapshot.DescriptionSnapshot.GroupName,
                Description = snapshot.DescriptionSnapshot.Description,
                DataType = (int)snapshot.DescriptionSnapshot.VariableType,
                IsReadOnly = snapshot.DescriptionSnapshot.IsReadOnly,
                VariableGetterType = VariableTranslator.ToVariableGetterType(snapshot.DescriptionSnapshot.VariableGetterType),
                VariableGetterArguments = snapshot.DescriptionSnapshot.VariableGetterArguments,
            };
        }

        public ServiceVariableSnapshot CreateVariableSnapshot()
        {
            // The constructor takes its arguments in a different order from the properties above,
            // with DisplayName after IsReadOnly, and five of them are strings, so a misordered
            // call would still compile.
            VariableDescriptionSnapshot variableDescriptionSnapshot = new(
                Name,
                GroupName,
                Description,
                (VariableType)Enum.ToObject(typeof(VariableType), DataType),
                IsReadOnly,
                DisplayName,
                VariableTranslator.FromVariableGetterType(VariableGetterType),
                VariableGetterArguments);

            return new ServiceVariableSnapshot(
                VariableModel.CreateVariableSnapshot(),
                variableDescriptionSnapshot);
        }
    }

    /// <summary>
    /// Stores an array's element type as an integer and its dimension ranges as a list, with one
    /// ArrayRangeStoreModel per range in the original order.
    /// </summary>
    public sealed class ArrayTypeStoreModel
    {
        public required int ElementType { get; init; }
        public required IReadOnlyList<ArrayRangeStoreModel> Ranges { get; init; }

        internal static ArrayTypeStoreModel From(ArrayType arrayType)
        {
            return new ArrayTypeStoreModel()
            {
                ElementType = (int)arrayType.ElementType,
                Ranges = arrayType.Ranges.Select(ArrayRangeStoreModel.From).ToArray()
            };
        }

        public ArrayType CreateArrayType()
        {
            return new ArrayType(
                (VariableType)Enum.ToObject(typeof(VariableType), ElementType),
                Ranges.Select(range => range.CreateRange()).ToArray());
        }
    }

    /// <summary>
    /// Copies both bounds unchanged in each direction; for example, a range 1..10 is stored as
    /// StartIndex 1 and EndIndex 10.
    /// </summary>
    public sealed class ArrayRangeStoreModel
    {
        public required int StartIndex { get; init; }
        public required int EndIndex { get; init; }

        internal static ArrayRangeStoreModel From(ArrayRange range)
        {
            return new ArrayRangeStoreModel()
            {
                StartIndex = range.StartIndex,
                EndIndex = range.EndIndex
            };
        }

        public ArrayRange CreateRange()
        {
            return new ArrayRange(StartIndex, EndIndex);
        }
    }

    public sealed class ArrayVariableStoreModel : BaseVariableStoreModel
    {
        public required VariableStoreModel VariableModel { get; init; }
        public required string Name { get; init; }
        public required bool IsRetain { get; init; }
        public required int DataType { get; init; }
        /// <summary>
        /// DataType and ArrayType.ElementType are stored as separate integers, and each is
        /// converted back on its own.
        /// </summary>
        public required ArrayTypeStoreModel ArrayType { get; init; }

        public override int Discriminator => 6;

        internal static ArrayVariableStoreModel From(ArrayVariableSnapshot snapshot)
        {
            return new ArrayVariableStoreModel()
            {
                VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
                Name = snapshot.Name,
                IsRetain = snapshot.IsRetain,
                DataType = (int)snapshot.DataType,
                ArrayType = ArrayTypeStoreModel.From(snapshot.ArrayType),
            };
        }

        public ArrayVariableSnapshot CreateVariableSnapshot()
        {
            var variableType = (VariableType)Enum.ToObject(typeof(VariableType), DataType);
            // The nested array type is rebuilt before the snapshot, converting its element type
            // and each range in turn.
            var arrayType = ArrayType.CreateArrayType();

            return new ArrayVariableSnapshot(
                VariableModel.CreateVariableSnapshot(),
                Name,
                IsRetain,
                variableType,
                arrayType);
        }
    }

    public sealed class ArrayElementVariableStoreModel : BaseVariableStoreModel
    {
        public required VariableStoreModel VariableModel { get; init; }
        public required string Name { get; init; }
        public required int DataType { get; init; }
        /// <summary>
        /// Indexes of this element inside the array variable named by ArrayVariableUniqueId; they
        /// and the id pass through both directions unchanged.
        /// </summary>
        public required IReadOnlyList<int> ElementIndexes { get; init; }
        public required Guid ArrayVariableUniqueId { get; init; }

        public override int Discriminator => 7;

        internal static ArrayElementVariableStoreModel From(ArrayElementVariableSnapshot snapshot)
        {
            return new ArrayElementVariableStoreModel()
            {
                VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
                Name = snapshot.Name,
                DataType = (int)snapshot.DataType,
                ElementIndexes = snapshot.ElementIndexes,
                ArrayVariableUniqueId = snapshot.ArrayVariableUniqueId
            };
        }

        public ArrayElementVariableSnapshot CreateVariableSnapshot()
        {
            var variableType = (VariableType)Enum.ToObject(typeof(VariableType), DataType);

            return new ArrayElementVariableSnapshot(
                VariableModel.CreateVariableSnapshot(),
                Name,
                variableType,
                ElementIndexes,
                ArrayVariableUniqueId);
        }
    }

    /// <summary>
    /// Carries no data beyond its discriminator and has no From or CreateVariableSnapshot of its
    /// own.
    /// </summary>
    public class EmptyVariableStoreModel : BaseVariableStoreModel
    {
        public override int Discriminator => 5;
    }
}
