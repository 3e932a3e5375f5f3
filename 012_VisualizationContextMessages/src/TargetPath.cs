using System.Collections.Generic;
using System.Linq;

namespace VisualizationContext.Messages
{
    /// <summary>
    /// Path from the screen down to the bound property of an element, one name per step.
    /// </summary>
    public sealed class TargetPath
    {
        private readonly string[] _steps;

        public TargetPath(IEnumerable<string> steps)
        {
            _steps = steps.ToArray();
        }

        /// <summary>
        /// Joins the steps with the given separator, e.g. "Screen->Button->Text" for "->".
        /// </summary>
        public string GetPath(string separator)
        {
            return string.Join(separator, _steps);
        }
    }
}
