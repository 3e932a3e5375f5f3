/*
 * Implements the data interface; its container getter returns null, supplying no control.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

namespace Vizualization
{
    public class VisualizationData : IVizualizationData
    {
        #region IVizualizationData Members

        public Control GetContainer() { return null; }

        #endregion
    }
}
