/*
 * Creates a shifted ElementOutputAnalogStoreModel. The nested ElementOutputStoreModel is rebuilt
 * with its Index and OrderExecution and with the ElementModel from the injected
 * IElementStoreModelAdjuster. ParameterIndex, OutputType, DiscreteModeType, PwmPeriod,
 * PwmMinImpulse and the outer OrderExecution are copied from the source.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

public class ElementOutputAnalogStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster) : IElementAdjuster
{
    /// <summary>
    /// Null throws ArgumentNullException at construction.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster = elementStoreModelAdjuster
                                                              ?? throw new ArgumentNullException(
                                                                                                 nameof(elementStoreModelAdjuster));

    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // Null or any other store model type throws InvalidOperationException.
        if (model is not ElementOutputAnalogStoreModel cpfModel)
            throw new InvalidOperationException();

        // OrderExecution exists at two levels, on the nested ElementOutputModel and on the analog
        // model itself, and each is copied from its own counterpart on the source; a null
        // ElementOutputModel throws NullReferenceException.
        return new ElementOutputAnalogStoreModel
               {
                   ElementOutputModel = new ElementOutputStoreModel
                                        {
                                            ElementModel =
                                                _elementStoreModelAdjuster.AdjustElementModelPosition(cpfModel
                                                 .ElementOutputModel.ElementModel,
                                                 deltaX,
                                                 deltaY),
                                            Index = cpfModel.ElementOutputModel.Index,
                                            OrderExecution = cpfModel.ElementOutputModel.OrderExecution
                                        },
                   ParameterIndex = cpfModel.ParameterIndex,
                   OutputType = cpfModel.OutputType,
                   DiscreteModeType = cpfModel.DiscreteModeType,
                   PwmPeriod = cpfModel.PwmPeriod,
                   PwmMinImpulse = cpfModel.PwmMinImpulse,
                   OrderExecution = cpfModel.OrderExecution
               };
    }
}
