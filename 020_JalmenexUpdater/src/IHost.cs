using System;

namespace Jalmenex.Updater {
    /// <summary>
    /// Расширяет функциональность закрытых и внутренних классов путём
    /// внедрения зависимости.
    /// </summary>
    public interface IHost {
        void SetText(String text);
    }
}
