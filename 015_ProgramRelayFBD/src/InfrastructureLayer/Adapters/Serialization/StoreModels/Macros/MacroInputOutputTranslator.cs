/*
 * Maps macro input and output pins between domain types and store types. The concrete store model,
 * array or plain, is chosen by the runtime type, and the matching From overload turns it back into
 * a domain pin.
 */
using System;

using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

internal class MacroInputOutputTranslator
{
    /// <summary>
    /// An array input is also a MacroMetaDataInput, so it must be tested for first, or it would be
    /// stored through the plain model.
    /// </summary>
    public static BaseMetaDataInputStoreModel To(MacroMetaDataInput input) =>
        input is MacroMetaDataArrayInput ? MetaDataArrayInputStoreModel.From((MacroMetaDataArrayInput)input) : MetaDataInputStoreModel.From(input);

    /// <summary>
    /// Null, or any store type other than the plain and array models, fails both pattern checks and
    /// throws NotSupportedException.
    /// </summary>
    public static MacroMetaDataInput From(BaseMetaDataInputStoreModel storeModel)
    {
        if (storeModel is MetaDataInputStoreModel model)
        {
            return model.CreateMetaDataInput();
        }

        if (storeModel is MetaDataArrayInputStoreModel arrayInputStoreModel)
        {
            return arrayInputStoreModel.CreateMetaDataInput();
        }

        throw new NotSupportedException();
    }

    public static BaseMetaDataOutputStoreModel To(MacroMetaDataOutput output) =>
        output is MacroMetaDataArrayOutput ? MetaDataArrayOutputStoreModel.From((MacroMetaDataArrayOutput)output) : MetaDataOutputStoreModel.From(output);

    /// <summary>
    /// Follows the same rule as inputs: null or an unknown store type throws NotSupportedException.
    /// </summary>
    public static MacroMetaDataOutput From(BaseMetaDataOutputStoreModel storeModel)
    {
        if (storeModel is MetaDataOutputStoreModel model)
        {
            return model.CreateMetaDataOutput();
        }

        if (storeModel is MetaDataArrayOutputStoreModel arrayOutputStoreModel)
        {
            return arrayOutputStoreModel.CreateMetaDataOutput();
        }

        throw new NotSupportedException();
    }
}
