/*
 * Renders a diagram element to a bitmap by wrapping it in a Nevron master (millimetre units, with
 * the given name and description) and letting the master image generator draw it.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.ApplicationLayer;
using System.Drawing;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal class GenerateElementScreenshot : IGenerateElementScreenshot
    {
        public Bitmap Generate(Element element, string name, string description, Size imageSize = default)
        {
            var master = new NMaster(element, NGraphicsUnit.Millimeter, name, description);
            var iGenerator = new NMasterImageGenerator();
            // An empty Size (0×0, the default) selects 128×128; any other size is used as given.
            return iGenerator.GenerateImage(master, imageSize == default ? new NSize(128, 128) : new NSize(imageSize));
        }
    }
}
