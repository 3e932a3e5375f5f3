/*
 * Makes library items react to activation: double-clicking an item, or pressing Enter while one is
 * anchored, calls its master's ProcessDoubleClick, and hovering sets the view's cursor from the
 * master. Only masters that implement ILibraryMaster take part; other items get default behaviour,
 * and drags never save changes.
 */
using System;
using System.Windows.Forms;
using Nevron.Collections;
using Nevron.UI.WinForm.Docking;
using Nevron.Dom;
using Nevron.Diagram.WinForm;
using Nevron.Diagram;
using Nevron.Filters;
using Nevron.UI.WinForm.Controls;
using System.Resources;
using System.CodeDom.Compiler;

namespace ProgramRelayFBD
{    
    public class NMyLibraryMoveTool : NLibraryMoveTool
    {        
        public NMyLibraryMoveTool()
        {
            AllowDuplication = false;
        }

        public sealed override bool ProcessDoubleClick(EventArgs e)
        {
            // Each item under the mouse whose master is an ILibraryMaster runs its action under a
            // wait cursor on the view.
            NNodeList hits = Controller.View.HitTestViewContent(Controller.MouseInfo.DevicePoint, 1, null);
            foreach (NLibraryViewItem node in hits)
            {
                ILibraryMaster master = node.Master as ILibraryMaster;
                if (master != null)
                {
                    using (new WaitCursor(Controller.View))
                    {
                        master.ProcessDoubleClick();
                    }
                }
            }
            return base.ProcessDoubleClick(e);
        }
        public sealed override bool ProcessKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter acts only on the selection anchor, and with no wait cursor, unlike
                // double-click.
                ILibraryMaster master = Controller.View.Selection.AnchorNode as ILibraryMaster;
                if (master != null)
                {                    
                    master.ProcessDoubleClick();
                }
            }
            return base.ProcessKeyDown(e);
        }
        public sealed override bool ProcessMouseMove(MouseEventArgs e)
        {
            Cursor cursor = Cursors.Default;
            NNodeList hits = Controller.View.HitTestViewContent(Controller.MouseInfo.DevicePoint, 1, null);
            // With several hits the last item decides the cursor; with no hits the cursor stays
            // the default.
            foreach (NLibraryViewItem node in hits)
            {
                ILibraryMaster master = node.Master as ILibraryMaster;
                cursor = (master != null) ? master.Cursor : Cursors.Default;
            }
            Controller.View.InteractivityManager.DefaultCursor = cursor;
            return base.ProcessMouseMove(e);
        }

        protected sealed override void EndMove(bool saveChanges)
        {
            // The caller's flag is ignored, so a drag inside the library always ends without
            // saving.
            base.EndMove(false);
        }
    }
}
