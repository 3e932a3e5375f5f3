/*
 * Stores an input description as a name, a visibility flag, an integer input type and a primitive
 * name, and converts it back through CreateInputDescription.
 */
using System;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class InputDescriptionStoreModel
    {
        public string Name { get; init; }

        public bool Visibled { get; init; }

        /// <summary>
        /// Holds the VariableType enum as its underlying int. From casts it, and
        /// CreateInputDescription converts it back with Enum.ToObject, which accepts values the
        /// enum does not define.
        /// </summary>
        public int InputType { get; init; }

        public string PrimitiveName { get; init; }

        internal static InputDescriptionStoreModel From(InputDescription description)
        {
            return new InputDescriptionStoreModel()
            {
                Name = description.Name,
                PrimitiveName = description.NameInputValuePrimitive,
                InputType = (int)description.InputType,
                Visibled = description.Visibled
            };
        }

        /// <summary>
        /// The final constructor argument is always false and is not stored.
        /// </summary>
        public InputDescription CreateInputDescription()
        {
            return new InputDescription(Name, (Jalmenex.ProgrammableRelay.VariableType)Enum.ToObject(typeof(Jalmenex.ProgrammableRelay.VariableType), InputType)
                , this.Visibled, this.PrimitiveName, false);
        }
    }
}
