/*
 * Stores a plain or extended value property as an untyped value, minimum and maximum, plus a
 * version number that records which of the two it came from.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class ValuePropertyStoreModel : BaseMacroPropertyStoreModel
    {
        public override int Discriminator => 3;
        /// <summary>
        /// 0 - ValueProperty;
        /// 1 - ValuePropertyEx;
        /// </summary>
        public int Version { get; init; }
        public object Value { get; init; }
        public object Minimum { get; init; }
        public object Maximum { get; init; }

        /// <summary>
        /// Both From overloads copy the same three fields and differ only in Version, which
        /// MacroPropertyTranslator reads to choose CreateValueProperty or CreateValuePropertyEx.
        /// </summary>
        internal static ValuePropertyStoreModel From(ValueProperty property)
        {
            return new ValuePropertyStoreModel()
            {
                Version = 0, Value = property.Value, Minimum = property.MinValue, Maximum = property.MaxValue
            };
        }

        internal static ValuePropertyStoreModel From(ValuePropertyEx property)
        {
            return new ValuePropertyStoreModel()
            {
                Version = 1, Value = property.Value, Minimum = property.MinValue, Maximum = property.MaxValue
            };
        }

        /// <summary>
        /// Either Create method can be called on any instance, since neither one checks Version.
        /// </summary>
        public ValueProperty CreateValueProperty()
        {
            return new ValueProperty(Value, Minimum, Maximum);
        }

        public ValuePropertyEx CreateValuePropertyEx()
        {
            return new ValuePropertyEx(Value, Minimum, Maximum);
        }
    }
}
