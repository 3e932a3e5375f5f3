/*
 * Shared static values for the program: a time format, style name keys, a highlight stroke and
 * colour, a depth count, and a native call that releases icon handles.
 */
using System.Drawing;
using Nevron.GraphicsCore;
using System.Runtime.InteropServices;

namespace ProgramRelayFBD
{
	internal class Native
	{
		/// <summary>
		/// Day and month, then a 24-hour time with no padded hour, so the fifth of March at 9:07:45
		/// formats as "05.03 9:07:45".
		/// </summary>
		internal const string FORMAT_TIME = "dd.MM H:mm:ss";

		internal const string STYLE_QUESTION = "QUESTION";
		internal const string STYLE_WHITE = "WHITE";
		internal const string STYLE_RED = "RED";

		internal static NStrokeStyle styleHighlight = new NStrokeStyle(1.7f, Color.FromArgb(77, 109, 243));
		internal static Color colorLong = Color.OrangeRed;
		
		internal static int OLD_STACK_DEPTH = 5;

		/// <summary>
		/// A Win32 call that frees an icon handle and returns false if the call fails.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern bool DestroyIcon(System.IntPtr handle);
	}
}
