/*
 * Renders an element to a bitmap, together with a name and description.
 */
using System.Drawing;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface IGenerateElementScreenshot
	{
		Bitmap Generate(Element element, string name, string description, System.Drawing.Size imageSize = default);
	}
}
