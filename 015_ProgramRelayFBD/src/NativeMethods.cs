using System.Drawing;
using System.Globalization;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Общие средства рисования схемы: цвета линий по типу данных и штрихи подсветки.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Штрих, которого не видно.
        /// </summary>
        internal static NStrokeStyle StrokeEmpty => new NStrokeStyle(0, Color.Transparent);

        /// <summary>
        /// Фон фигуры значения вывода, которому не задано значение при отладке.
        /// </summary>
        internal static readonly Color backgroundColorDefault = Color.White;

        /// <summary>
        /// Штрих выделенной линии.
        /// </summary>
        internal static NStrokeStyle StyleHighlight => Native.styleHighlight;

        /// <summary>
        /// Штрих линии с предупреждением.
        /// </summary>
        internal static NStrokeStyle WarningStrokeStyle => new NStrokeStyle(1, Color.Red);

        /// <summary>
        /// Штрих выделенной линии с предупреждением.
        /// </summary>
        internal static NStrokeStyle WarningSelectionStrokeStyle => new NStrokeStyle(2, Color.Red);

        /// <summary>
        /// Вещественное значение для показа на схеме: до семи значащих цифр в текущей культуре.
        /// </summary>
        internal static string FormatFloat(float value) => value.ToString("G7", CultureInfo.CurrentCulture);

        /// <summary>
        /// Цвет линии по типу передаваемых данных: логические чёрные, целые синие, длинные целые
        /// оранжево-красные, вещественные зелёные, массивы фиолетовые, остальные серые.
        /// </summary>
        internal static Color GetColorFromVariableType(VariableType type)
        {
            switch (type)
            {
                case VariableType.BOOL:
                case VariableType.Bit:
                    return Color.Black;
                case VariableType.UnsignedInteger:
                case VariableType.Int32:
                case VariableType.UInt32:
                case VariableType.UInt16:
                case VariableType.Int16:
                case VariableType.Byte:
                case VariableType.SINT:
                case VariableType.Bool32:
                case VariableType.MB_INT:
                    return Color.Blue;
                case VariableType.Float32:
                case VariableType.Float4:
                case VariableType.Real64FloatingPointNumber:
                    return Color.Green;
                case VariableType.Long:
                    return Native.colorLong;
                case VariableType.Array:
                case VariableType.ArrayOfDouble:
                case VariableType.DeviceArray:
                case VariableType.VTArrayBit:
                    return Color.DarkViolet;
                default:
                    return Color.Gray;
            }
        }
    }
}
