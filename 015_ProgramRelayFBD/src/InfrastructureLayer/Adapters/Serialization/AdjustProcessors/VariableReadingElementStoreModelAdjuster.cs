/*
 * Repositions a stored variable-reading element by a delta. The element model goes through the
 * injected IElementStoreModelAdjuster, and a new VariableReadingElementStoreModel is returned with
 * the other fields carried over.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors
{
    public class VariableReadingElementStoreModelAdjuster: IElementAdjuster
    {
        private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

        public VariableReadingElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
        {
            _elementStoreModelAdjuster = elementStoreModelAdjuster ?? 
                                         throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
        }
        
        public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
        {
            // Null or any other element type throws InvalidOperationException, so only this model
            // type may be dispatched here.
            if (model is not VariableReadingElementStoreModel castedModel)
            {
                throw new InvalidOperationException();
            }
            
            // This model has no ElementBlockStoreModel wrapper, so its ElementModel is adjusted
            // directly. ConnectedElements and Version are assigned from the input as they stand.
            return new VariableReadingElementStoreModel()
            {
                ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(castedModel.ElementModel, deltaX, deltaY),
                VariableInfoUId = castedModel.VariableInfoUId,
                ConnectedElements = castedModel.ConnectedElements,
                Version = castedModel.Version
            };
        }
    }
}
