using System.Drawing;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    /// <summary>
    /// Produces a bitmap scaled to a requested height. GetOriginalSize gives the unscaled size, so
    /// callers can keep the aspect ratio.
    /// </summary>
    public interface IImageFactory
    {
        /// <summary>
        /// Создаёт изображение
        /// </summary>
        /// <param name="height">требуемая высота изображения</param>
        /// <returns>Изображение</returns>
        Bitmap CreateImageByHeight(int height);

        /// <summary>
        /// Метод запрашивает оригинальный (не масштабированный) размер изображения
        /// </summary>
        /// <returns>Размер изображения</returns>
        SizeF GetOriginalSize();
    }
}
