/*
 * Moves a stored PidRegElementStoreModel by a delta. The model holds a PidElementStoreModel, which
 * holds an element block, whose element model is the part shifted by the injected
 * IElementStoreModelAdjuster. Every level is rebuilt as a new object. The other values on each
 * level are copied unchanged, so the source stays at its old position.
 */
using System;

using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <inheritdoc cref="IElementAdjuster"/>
public class PidRegElementStoreModelAdjuster : IElementAdjuster
{
    /// <summary>
    /// Performs the coordinate shift of the innermost element model. It is readonly and non-null
    /// after construction.
    /// </summary>
    private readonly IElementStoreModelAdjuster _elementStoreModelAdjuster;

    /// <summary>
    /// Конструктор заполнения полей.
    /// </summary>
    /// <param name="elementStoreModelAdjuster"></param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="elementStoreModelAdjuster"/> раван <see langword="null"/>.
    /// </exception>
    public PidRegElementStoreModelAdjuster(IElementStoreModelAdjuster elementStoreModelAdjuster)
    {
        _elementStoreModelAdjuster = elementStoreModelAdjuster ?? throw new ArgumentNullException(nameof(elementStoreModelAdjuster));
    }

    /// <inheritdoc cref="IElementAdjuster.AdjustPosition(BaseElementStoreModel,float,float)"/>
    public BaseElementStoreModel AdjustPosition(BaseElementStoreModel model, float deltaX, float deltaY)
    {
        // A null reference or any other model type fails the pattern, and
        // InvalidOperationException follows.
        if (model is not PidRegElementStoreModel pidRegModel)
            throw new InvalidOperationException();

        // The shift happens two levels deep, and PidElementStoreModel and its
        // ElementBlockStoreModel are read directly, so both must be set on the source. The nested
        // copy repeats the property list used by PidElementStoreModelAdjuster. A property added to
        // PidElementStoreModel therefore has to be copied here as well, or the moved model gets
        // that property's default value. The outer values from OutputType onward are copied as
        // they are.
        var modifiedModel = new PidRegElementStoreModel
        {
            PidElementStoreModel = new PidElementStoreModel
            {
                ElementBlockStoreModel = new ElementBlockStoreModel
                {
                    ElementModel = _elementStoreModelAdjuster.AdjustElementModelPosition(pidRegModel.PidElementStoreModel.ElementBlockStoreModel.ElementModel, deltaX, deltaY),
                    Identificator = pidRegModel.PidElementStoreModel.ElementBlockStoreModel.Identificator,
                },
                KpValue = pidRegModel.PidElementStoreModel.KpValue,
                KiValue = pidRegModel.PidElementStoreModel.KiValue,
                KdValue = pidRegModel.PidElementStoreModel.KdValue,
                PowerValue = pidRegModel.PidElementStoreModel.PowerValue,
                PowerMin = pidRegModel.PidElementStoreModel.PowerMin,
                PowerMax = pidRegModel.PidElementStoreModel.PowerMax,
                Mode = pidRegModel.PidElementStoreModel.Mode
            },
            OutputType = pidRegModel.OutputType,
            PorogSpValue = pidRegModel.PorogSpValue,
            TimpValue = pidRegModel.TimpValue,
            TsmValue = pidRegModel.TsmValue,
            YluftValue = pidRegModel.YluftValue,
            Pv0 = pidRegModel.Pv0,
            Xn = pidRegModel.Xn
        };
        return modifiedModel;
    }
}
