/*
 * Repositions a stored variable-writing element by a delta. The element model goes through the
 * injected IElementStoreModelAdjuster, and a new VariableWritingElementStoreModel is returned with
 * the other fields carried over.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors
{
    public class VariableWritingElementStoreModelAdjuster: IElementAdjuster
    {
        private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

        public VariableWritingElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
        {
            _elementStoreModelAdjuster = elementStoreModelAdjuster ?? 
                                         throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
        }
        
        public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
        {
            // Null or a model of another element type throws InvalidOperationException rather than
            // passing through.
            if (model is not VariableWritingElementStoreModel castedModel)
            {
                throw new InvalidOperationException();
            }
            
            // The element model is adjusted directly, with no block wrapper. StoreMode, Tolerance
            // and Version are assigned from the input unchanged.
            return new VariableWritingElementStoreModel()
            {
                ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(castedModel.ElementModel, deltaX, deltaY),
                VariableInfoUId = castedModel.VariableInfoUId,
                StoreMode = castedModel.StoreMode,
                Tolerance = castedModel.Tolerance,
                Version = castedModel.Version
            };
        }
    }
}
