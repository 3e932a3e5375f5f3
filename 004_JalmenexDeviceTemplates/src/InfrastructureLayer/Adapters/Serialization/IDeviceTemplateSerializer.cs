/*
 * Contract for a holder of device store models that turns them into zipped template bytes and back
 * and lists what it holds.
 */
using System.Collections.Generic;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.Serialization
{
    public interface IDeviceTemplateSerializer
    {
        IReadOnlyCollection<byte> Serialize();
        void Deserialize(IReadOnlyCollection<byte[]> deviceTemplatesData);
        void Add(DeviceStoreModel storeModel);
        public IEnumerable<DeviceStoreModel> LoadAll();

    }
}
