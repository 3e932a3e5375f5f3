/*
 * Builds four read-only diagram styles, each created once when the class is first used: ordinary
 * variables, service variables, function blocks and elements in error. All four share a black
 * stroke, a black default stroke and the font from ElementBlock.FontValue, and they differ mainly
 * in fill color.
 */
using static ProgramRelayFBD.Connector;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Color = System.Drawing.Color;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Есть только две переменные стиля - обычная переменная и
	/// сервисная переменная. Различие стилей в цвете заливки.
	/// </summary>
	internal static class ElementStyles
	{
		/// <summary>
		/// White fill with black text.
		/// </summary>
		internal static readonly NStyle DefaultVariableStyle = new NMyStyle()
		{
			FillStyle = new NColorFillStyle(Color.White),
			TextStyle = new NTextStyle(ElementBlock.FontValue, System.Drawing.Color.Black),
			StrokeStyle = new NStrokeStyle(Color.Black),
			DefaultStrokeStyle = new NStrokeStyle(Color.Black)

		};

		/// <summary>
		/// Dark gray fill (116, 116, 116) needs white text to keep labels readable.
		/// </summary>
		internal static readonly NStyle ServiceVariableStyle = new NMyStyle()
		{
			FillStyle = new NColorFillStyle(System.Drawing.Color.FromArgb(116, 116, 116)),
			TextStyle = new NTextStyle(ElementBlock.FontValue, System.Drawing.Color.White),
			StrokeStyle = new NStrokeStyle(Color.Black),
			DefaultStrokeStyle = new NStrokeStyle(Color.Black)
		};

		/// <summary>
		/// Silver fill sets function blocks apart from white ordinary variables.
		/// </summary>
		internal static readonly NStyle FunctionBlockStyle = new NMyStyle()
		{
			FillStyle = new NColorFillStyle(System.Drawing.Color.Silver),
			TextStyle = new NTextStyle(ElementBlock.FontValue, System.Drawing.Color.Black),
			StrokeStyle = new NStrokeStyle(Color.Black),
			DefaultStrokeStyle = new NStrokeStyle(Color.Black)
		};

		/// <summary>
		/// Light coral fill marks an element in error, with black text as on variables.
		/// </summary>
		internal static readonly NStyle ErrorElementStyle = new NMyStyle()
		{
			FillStyle = new NColorFillStyle(System.Drawing.Color.LightCoral),
			TextStyle = new NTextStyle(ElementBlock.FontValue, System.Drawing.Color.Black),
			StrokeStyle = new NStrokeStyle(Color.Black),
			DefaultStrokeStyle = new NStrokeStyle(Color.Black)
		};
	}
}
