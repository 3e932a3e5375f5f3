using System.Collections.Generic;
using Jalmenex.STEditor.Editor.Text;

namespace Jalmenex.STEditor.ApplicationLayer
{
    public interface IEditSourceCode
    {
        /// <summary>
        /// Replaces every selection with the value, in each file's editor and stored source.
        /// </summary>
        void EditSourceCode(IEnumerable<TextSelectionsInFile> selections, string value);
    }
}
