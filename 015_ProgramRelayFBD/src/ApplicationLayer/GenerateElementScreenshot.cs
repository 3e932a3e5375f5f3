/*
 * Renders a diagram element to a bitmap by wrapping it in a master measured in millimeters, with
 * the given name and description, and passing it to the master image generator.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal class GenerateElementScreenshot : IGenerateElementScreenshot
    {
        #region Implementation of IGenerateElementScreenshot

        public Bitmap Generate(Element element, string name, string description, Size imageSize = default)
        {
            var master = new NMaster(element, NGraphicsUnit.Millimeter, name, description);
            var generator = new NMasterImageGenerator();
            // A caller that passes no size gets Size's default of 0 by 0, which selects a 128 by
            // 128 image; any other size is passed on as given.
            return generator.GenerateImage(master,
                imageSize == default ? new NSize(128, 128) : new NSize(imageSize));
        }
        #endregion
    }
}
