/*
 * Pan tool that runs while the middle mouse button is held. Activating it first aborts any
 * connector drawing in progress. Its Enabled setter raises EnabledChanged only when the value
 * actually changes.
 */
#nullable enable

using System;
using System.Linq;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class MyPanTool : NPanTool
    {
        #region Constructors

        public MyPanTool()
        {
            StartMouseEvent = MouseEvent.MiddleButtonDown;
            EndMouseEvent = MouseEvent.MiddleButtonUp;
        }

        public override void Activate()
        {
            //отменяем рисование
            BaseCreateConnectorTool? connector = View.Controller.Tools.OfType<BaseCreateConnectorTool>().FirstOrDefault();
            // Only the first connector tool in the controller is checked, and it is aborted only
            // while active.
            if (connector is not null && connector.IsActive) connector.Abort();
            base.Activate();
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                if (Enabled != value)
                {
                    base.Enabled = value;
                    EnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion Constructors

        #region Events

        public event EventHandler? EnabledChanged;

        #endregion Events
    }
}
