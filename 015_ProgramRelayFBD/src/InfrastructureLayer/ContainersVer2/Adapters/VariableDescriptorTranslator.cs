using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFbd.Messages;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    /// <summary>
    /// Представляет переводчик для конвертации <see cref="Jalmenex.ProgrammableRelay.VariableType"/> в <see cref="VariableType"/> и наоборот.
    /// </summary>
    internal sealed class VariableDescriptorTranslator
    {
        /// <summary>
        /// Преобразует значение типа <see cref="Jalmenex.ProgrammableRelay.VariableType"/> в <see cref="VariableType"/>.
        /// </summary>
        /// <param name="variableType">Значение для конвертации.</param>
        /// <returns>Конвертированное значение.</returns>
        /// <exception cref="System.NotSupportedException"><paramref name="variableType"/> был неизвестным типом.</exception>
        internal static VariableType ConvertTo(Jalmenex.ProgrammableRelay.VariableType variableType)
        {
            // Each member maps to the UI member of the same name. Any other value, including an
            // undefined numeric value, throws NotSupportedException.
            switch (variableType)
            {
                case Jalmenex.ProgrammableRelay.VariableType.Flag:
                    {
                        return VariableType.Flag;
                    }

                case Jalmenex.ProgrammableRelay.VariableType.Number:
                    {
                        return VariableType.Number;
                    }

                case Jalmenex.ProgrammableRelay.VariableType.HalfWord:
                    {
                        return VariableType.HalfWord;
                    }

                case Jalmenex.ProgrammableRelay.VariableType.Word:
                    {
                        return VariableType.Word;
                    }

                case Jalmenex.ProgrammableRelay.VariableType.Byte:
                    {
                        return VariableType.Byte;
                    }
            }

            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Преобразует значение типа <see cref="VariableType"/> в <see cref="Jalmenex.ProgrammableRelay.VariableType"/>.
        /// </summary>
        /// <param name="variableType">Значение для конвертации.</param>
        /// <returns>Конвертированное значение.</returns>
        /// <exception cref="System.NotSupportedException"><paramref name="variableType"/> был неизвестным типом.</exception>
        internal static Jalmenex.ProgrammableRelay.VariableType ConvertFrom(VariableType variableType)
        {
            // Only Flag, Number, HalfWord, Word and Byte are converted. Any other value throws
            // NotSupportedException.
            switch (variableType)
            {
                case VariableType.Flag:
                    {
                        return Jalmenex.ProgrammableRelay.VariableType.Flag;
                    }

                case VariableType.Number:
                    {
                        return Jalmenex.ProgrammableRelay.VariableType.Number;
                    }

                case VariableType.HalfWord:
                    {
                        return Jalmenex.ProgrammableRelay.VariableType.HalfWord;
                    }

                case VariableType.Word:
                    {
                        return Jalmenex.ProgrammableRelay.VariableType.Word;
                    }

                case VariableType.Byte:
                    {
                        return Jalmenex.ProgrammableRelay.VariableType.Byte;
                    }
            }

            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Конвертирует описатель переменной в описатель для отправки в интерфейс пользователя.
        /// </summary>
        /// <param name="variableDescriptor">описатель, который используется в компиляторе.</param>
        /// <returns>Созданный описатель.</returns>
        internal static ProgramRelayFbd.Messages.VariableDescriptor ConvertTo(Jalmenex.ProgrammableRelay.IVariableDescriptor variableDescriptor)
        {
            // Id and name are passed through as they are. The type goes through ConvertTo, so an
            // unsupported type throws NotSupportedException.
            return new ProgramRelayFbd.Messages.VariableDescriptor(variableDescriptor.UniqueId, variableDescriptor.NameVariable, ConvertTo(variableDescriptor.TypeVariable));
        }

    }
}
