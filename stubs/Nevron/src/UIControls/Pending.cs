using System;
using System.Windows.Forms;
namespace Nevron.UI.WinForm.Controls
{
	public class NTreeList : Control { }
	public class NTreeListColumn { }
	public class NStatusBarPanel { }
	public class NDockingToolbar : Control { }
	public class NToolbar : NDockingToolbar { }
	public class NMenuBar : NDockingToolbar { }
	public class NCommandBarsManager : System.ComponentModel.Component { }
	public class NUIManagerController : System.ComponentModel.Component { }
	public class NTooltip : System.ComponentModel.Component { }
	public class NRange { }
}
namespace Nevron.Diagram.WinForm
{
	public abstract class NTool { }
	public class NDragDropTargetTool : NTool { }
	public class NMoveTool : NTool { }
	public class NCreateConnectorTool : NTool { }
	public class NSelectorTool : NTool { }
	public class NKeyboardTool : NTool { }
	public class NInplaceEditTool : NTool { }
	public class NLibraryMoveTool : NTool { }
	public class NPanTool : NTool { }
	public class NContextMenuTool : NTool { }
	public class NCreateTextTool : NTool { }
	public class NDrawingDragTool : NTool { }
	public class NLibraryBrowser : Control { }
	public class NLibraryGroup { }
	public class NTrackersManager { }
	public class NGeometrySegmentsTracker { }
	public class NDocumentView : Control { }
	public class NLibraryViewItem { }
	public class NInplaceEditTextBox : TextBox { }
	public class NMasterImageGenerator { }
}
namespace Nevron.Diagram
{
	public class NDiagramElementCollection { }
}
