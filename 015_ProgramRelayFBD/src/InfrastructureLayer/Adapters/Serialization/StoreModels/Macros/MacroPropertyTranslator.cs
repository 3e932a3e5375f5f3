/*
 * Maps each supported macro property value to its store model and back. To picks a store model by
 * the value's runtime type, and From reverses this by the store model's type, so each pair of From
 * and Create methods must match for a value to round-trip. Null passes through as null in both
 * directions, and any unlisted type raises NotSupportedException naming that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using VariableType = Jalmenex.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public sealed class MacroPropertyTranslator
{
    /// <summary>
    /// Arms are tried from top to bottom and the first type match wins, so ValuePropertyEx is
    /// tested ahead of ValueProperty. A bool is wrapped in PrimitivePropertyStoreModel&lt;bool&gt;.
    /// A parameter dictionary is split into its keys and its item snapshots, whose enumeration
    /// orders correspond for a Dictionary.
    /// </summary>
    internal static BaseMacroPropertyStoreModel To(object property)
    {
        return property switch
        {
            TimeScale timeScale => TimeScaleStoreModel.From(timeScale),
            VariableType variableType => VariableTypePropertyStoreModel.From(variableType),
            PidMode pidMode => PidModePropertyStoreModel.From(pidMode),
            OutputType outputType => PidOutputTypePropertyStoreModel.From(outputType),
            ValuePropertyScale valueScale => ValuePropertyScaleStoreModel.From(valueScale),
            ValuePropertyClock valueClock => ValuePropertyClockStoreModel.From(valueClock),
            ValuePropertyWeek valueWeek => ValuePropertyWeekStoreModel.From(valueWeek),
            ValuePropertyEx value => ValuePropertyStoreModel.From(value),
            ValueProperty value => ValuePropertyStoreModel.From(value),
            List<ListPropertiesControl.Item> items => ListPropertiesControlItemsStoreModel.From(items),
            bool b => PrimitivePropertyStoreModel<bool>.From(b),
            Dictionary<string, ArrayProperty.PropertyItem> parameters => NestedMacroElementPropertyStoreModel.From(
                parameters.Keys, parameters.Values.Select(item => item.CreateSnapshot())),
            null => null,
            _ => throw new NotSupportedException(property.GetType().FullName)
        };
    }

    /// <summary>
    /// Returns a boxed object. ValuePropertyStoreModel is split by Version: 0 gives a
    /// ValueProperty, 1 gives a ValuePropertyEx, and any other number throws NotSupportedException.
    /// </summary>
    internal static object From(BaseMacroPropertyStoreModel storeModel)
    {
        // For the nested form, name i is paired with PropertyItems[i] and collected into a
        // dictionary. Fewer items than names throws an index error, and a repeated name makes
        // ToDictionary throw ArgumentException. Example: names a and b with two items give {a:
        // item0, b: item1}.
        return storeModel switch
        {
            TimeScaleStoreModel timeScaleStoreModel => timeScaleStoreModel.CreateTimeScale(),
            VariableTypePropertyStoreModel variableTypePropertyStoreModel =>
                variableTypePropertyStoreModel.CreateVariableType(),
            PidModePropertyStoreModel pidModePropertyStoreModel => pidModePropertyStoreModel.CreatePidMode(),
            PidOutputTypePropertyStoreModel pidOutputTypePropertyStoreModel => pidOutputTypePropertyStoreModel
                .CreateOutputType(),
            ValuePropertyScaleStoreModel valueScaleStoreModel => valueScaleStoreModel.CreateValuePropertyScale(),
            ValuePropertyStoreModel valueStoreModel => valueStoreModel.Version switch
            {
                0 => valueStoreModel.CreateValueProperty(),
                1 => (object)valueStoreModel.CreateValuePropertyEx(),
                _ => throw new NotSupportedException()
            },
            ListPropertiesControlItemsStoreModel listItemsStoreModel =>
                listItemsStoreModel.CreateListPropertyControlItems(),
            PrimitivePropertyStoreModel<bool> primitiveBoolStoreModel => primitiveBoolStoreModel.Value,
            NestedMacroElementPropertyStoreModel nestedMacroProperty =>
                nestedMacroProperty
                    .UniquePropertyNames.Select((item, i) =>
                        new ValueTuple<string, PropertyItemStoreModel>(item, nestedMacroProperty.PropertyItems[i]))
                    .ToDictionary(item => item.Item1,
                        item => new ArrayProperty.PropertyItem(item.Item2.CreatePropertyItemSnapshot())),
            ValuePropertyClockStoreModel storeModelValuePropertyClock => storeModelValuePropertyClock
                .CreateValuePropertyClock(),
            ValuePropertyWeekStoreModel storeModelValuePropertyWeek => storeModelValuePropertyWeek
                .CreateValuePropertyWeek(),
            null => null,
            _ => throw new NotSupportedException(storeModel.GetType().FullName)
        };
    }

}
