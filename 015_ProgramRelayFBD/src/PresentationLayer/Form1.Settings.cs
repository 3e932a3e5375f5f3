using System.Drawing;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.PresentationLayer
{
    partial class Form1
    {
        /// <summary>
        /// The background of the values at the pins in simulation and debugging, kept in the program's settings.
        /// </summary>
        public ValuePropertyColor ColorBackgroundValue
        {
            get { return new ValuePropertyColor(ConfigApplication.Instance.ColorBackgroundValue); }
            set { ConfigApplication.Instance.ColorBackgroundValue = (Color)value.Value; }
        }
    }
}
