/*
 * Pairs the template store model with the metadata store model, matching the two entries of one
 * template file.
 */
namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels
{
    public class DeviceStoreModel
    {
        public DeviceTemplateStoreModel Template { get; }

        public DeviceMetaDataStoreModel MetaData { get; }

        public DeviceStoreModel(DeviceTemplateStoreModel template, DeviceMetaDataStoreModel metaData)
        {
            Template = template;
            MetaData = metaData;
        }
    }
}
