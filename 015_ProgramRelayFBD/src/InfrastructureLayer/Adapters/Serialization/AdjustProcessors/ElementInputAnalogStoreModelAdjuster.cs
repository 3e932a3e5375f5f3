/*
 * Creates a repositioned ElementInputAnalogStoreModel. The nested ElementInputStoreModel is
 * rebuilt with its original Index and with the ElementModel returned by the injected
 * IElementStoreModelAdjuster for deltaX and deltaY. All ten analog settings, from ParameterIndex
 * to DotValue, are assigned from the source unchanged.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementInputAnalogStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Null fails at construction with ArgumentNullException.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    /// <summary>
    /// deltaX and deltaY are not applied in this method; for a shift of (20, -10), both values go
    /// unchanged to AdjustElementModelPosition, which produces the new ElementModel.
    /// </summary>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or another store model type throws InvalidOperationException.
        if (model is not ElementInputAnalogStoreModel cpfModel)
            throw new InvalidOperationException();

        // Only the nested ElementModel depends on the deltas; a null ElementInputModel on the
        // source throws NullReferenceException.
        return new ElementInputAnalogStoreModel
               {
                   ElementInputModel = new ElementInputStoreModel
                                       {
                                           ElementModel =
                                               _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel
                                                .ElementInputModel.ElementModel,
                                                deltaX,
                                                deltaY),
                                           Index = cpfModel.ElementInputModel.Index
                                       },
                   ParameterIndex = cpfModel.ParameterIndex,
                   InputType = cpfModel.InputType,
                   FilterValue = cpfModel.FilterValue,
                   MinMeasuring = cpfModel.MinMeasuring,
                   MaxMeasuring = cpfModel.MaxMeasuring,
                   Level0 = cpfModel.Level0,
                   Level1 = cpfModel.Level1,
                   ResistanceInput = cpfModel.ResistanceInput,
                   SensorType = cpfModel.SensorType,
                   DotValue = cpfModel.DotValue
               };
    }
}
