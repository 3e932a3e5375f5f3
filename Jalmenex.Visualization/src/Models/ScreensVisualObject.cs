using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jalmenex.General.Interfaces;

namespace Jalmenex.Visualization.Models
{
    /// <summary>
    /// The screens of the display as the program is built with them: the number of screens, the
    /// index of the home page, then each screen as its number of lines and the lines, each ended by
    /// a zero byte, in the code page of the device.
    /// </summary>
    internal sealed class ScreensVisualObject : IVisualObject
    {
        private readonly IReadOnlyList<ScreenModel> _screens;
        private readonly Encoding _encoding;

        public ScreensVisualObject(IReadOnlyList<ScreenModel> screens, Encoding encoding)
        {
            _screens = screens;
            _encoding = encoding;
        }

        public void BuildToMemory(Stream stream)
        {
            var writer = new BinaryWriter(stream, _encoding);
            writer.Write((byte)_screens.Count);
            writer.Write((byte)_screens.Select((screen, index) => screen.IsHomePage ? index : 0).DefaultIfEmpty().Max());
            foreach (var screen in _screens)
            {
                writer.Write((byte)screen.Lines.Count);
                foreach (var line in screen.Lines)
                {
                    writer.Write(_encoding.GetBytes(line));
                    writer.Write((byte)0);
                }
            }
            writer.Flush();
        }
    }
}
