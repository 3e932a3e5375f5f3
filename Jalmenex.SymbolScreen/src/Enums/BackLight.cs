using System.ComponentModel;

namespace Jalmenex.SymbolScreen.Enums
{
    /// <summary>
    /// Как светит подсветка символьного экрана реле.
    /// </summary>
    public enum BackLight
    {
        [Description("Выключена")]
        Off,

        [Description("Включена")]
        On,

        /// <summary>
        /// Светит после нажатия кнопки и гаснет, когда кнопки не нажимают.
        /// </summary>
        [Description("Автоматически")]
        Auto
    }
}
