/*
 * Puts drawing data on the clipboard, reads it back, clears it, or checks whether any is present.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface IClipboardTool
	{
		void SetDataToClipboard(DrawingDataObject dataObject);
		DrawingDataObject GetDataFromClipboard();
		void Clear();
		bool ContainsData();
	}
}
