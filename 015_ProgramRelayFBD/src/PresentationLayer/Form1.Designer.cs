namespace ProgramRelayFBD.PresentationLayer
{
    partial class Form1
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            Nevron.UI.WinForm.Docking.NDockZone nDockZone3 = new Nevron.UI.WinForm.Docking.NDockZone();
            Nevron.UI.WinForm.Docking.NDockZone nDockZone4 = new Nevron.UI.WinForm.Docking.NDockZone();
            Nevron.UI.WinForm.Docking.NDockingPanelHost nDockingPanelHost1 = new Nevron.UI.WinForm.Docking.NDockingPanelHost();
            Nevron.UI.WinForm.Docking.NDockingPanelHost nDockingPanelHost2 = new Nevron.UI.WinForm.Docking.NDockingPanelHost();
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.dockManager = new Nevron.UI.WinForm.Docking.NDockManager(this.components);
            this.nCommandBarsManager1 = new Nevron.UI.WinForm.Controls.NCommandBarsManager(this.components);
            this.menuNew = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.menuOpen = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuSave = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuSaveAs = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuExit = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuReNumber = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuShowPanelLibrary = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuShowPanelProperty = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuPort = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCompiler = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuInformation = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuAbout = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuReadWriteTime = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuGrid = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuScaleMore = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuScaleLess = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuScaleNone = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateText = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.menuUndo = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuRedo = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateVariableOut = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateVariableIn = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateConstant = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateWriteToFB = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuDeleteElement = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuEditMacro = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuOpenMacro = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuSaveMacro = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuToBit = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuToInt = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuNewMacro = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuMacroSaveAs = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuExportToFile = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuImportMacro = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuFilterInput = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuLanguage = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuRus = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuGer = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuScheme = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuArctic = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCorporate = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuDesert = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuGold = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuGrayScale = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuLunaBlue = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuLunaOlive = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuLunaSilver = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuOcean = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuOffice2007Aqua = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuStandard = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuSunset = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuVistaPlus = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuWood = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCopy = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuPaste = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuModeSimulator = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuStartSimulator = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuPauseSimulator = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuStepSimulator = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuStopSimulator = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateNetReading = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateNetWriting = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuPrint = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuToFloat = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuInfoOfNewVersion = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCreateArrayVariableIn = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuWriteFirmware = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuNewConfig = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuSelectStatusPanels = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuCalibration = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuFeedback = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuOrderExecution = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuAutoUpdates = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuOnlineMacroes = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuExportElements = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuSetup = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuTableVariables = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.nCommandContext1 = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuDeviceSettings = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuReadFromFb = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuProperties = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.projectPropertiesContext = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.menuOpenRecent = new Nevron.UI.WinForm.Controls.NCommandContext();
            this.nMenuBar1 = new Nevron.UI.WinForm.Controls.NMenuBar();
            this.nCommand1 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand2 = new Nevron.UI.WinForm.Controls.NCommand();
            this.changeTargetCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand123 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand7 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand44 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand8 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand10 = new Nevron.UI.WinForm.Controls.NCommand();
            this.createKeyFileCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand42 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand43 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand36 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand125 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand116 = new Nevron.UI.WinForm.Controls.NCommand();
            this.menuRecentFile = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand11 = new Nevron.UI.WinForm.Controls.NCommand();
            this.viewCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand93 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand95 = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandStatusPanels = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand21 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand24 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand122 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand22 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand129 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand26 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand29 = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandDeviceSettings = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand19 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand17 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand15 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand117 = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandLanguages = new Nevron.UI.WinForm.Controls.NCommand();
            this.offlineModeCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this._pluginsGroupCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this._pluginsCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand20 = new Nevron.UI.WinForm.Controls.NCommand();
            this.applicationSettingsCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand12 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand16 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand127 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand119 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand25 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nDockingToolbar1 = new Nevron.UI.WinForm.Controls.NDockingToolbar();
            this.nCommand6 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand4 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand9 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand115 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand75 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand90 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand96 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand97 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand31 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand3 = new Nevron.UI.WinForm.Controls.NCommand();
            this.deviceSettingsToolbarCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand132 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nDockingToolbar2 = new Nevron.UI.WinForm.Controls.NDockingToolbar();
            this.nCommand98 = new Nevron.UI.WinForm.Controls.NCommand();
            this.onlineDebuggingCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandOrderExecution = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand107 = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandOrderOutput = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand32 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nDockingToolbar3 = new Nevron.UI.WinForm.Controls.NDockingToolbar();
            this.nCommand38 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand45 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand46 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand47 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand30 = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandNetWriting = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandNetReading = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand48 = new Nevron.UI.WinForm.Controls.NCommand();
            this.readFromFbCommand = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand49 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand50 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand118 = new Nevron.UI.WinForm.Controls.NCommand();
            this.toolbarSimulator = new Nevron.UI.WinForm.Controls.NDockingToolbar();
            this.nCommand100 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand102 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand101 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand105 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand99 = new Nevron.UI.WinForm.Controls.NCommand();
            this.comboPeriod = new Nevron.UI.WinForm.Controls.NComboBoxCommand();
            this.nCommand103 = new Nevron.UI.WinForm.Controls.NCommand();
            this.comboCycleMs = new Nevron.UI.WinForm.Controls.NComboBoxCommand();
            this.comboCycleWith50MsStep = new Nevron.UI.WinForm.Controls.NComboBoxCommand();
            this.comboCycleEd = new Nevron.UI.WinForm.Controls.NComboBoxCommand();
            this.toolbarClock = new Nevron.UI.WinForm.Controls.NDockingToolbar();
            this.nCommand104 = new Nevron.UI.WinForm.Controls.NCommand();
            this.panelLibrary = new Nevron.UI.WinForm.Docking.NDockingPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.libraryBrowser = new Nevron.Diagram.WinForm.NLibraryBrowser();
            this.nuiPanel1 = new Nevron.UI.WinForm.Controls.NUIPanel();
            this.nToolbar1 = new Nevron.UI.WinForm.Controls.NToolbar();
            this.commandView = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandDetails = new Nevron.UI.WinForm.Controls.NCommand();
            this.imageLibraryView = new System.Windows.Forms.ImageList(this.components);
            this.commandThumbnails = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandList = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandSort = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandGroup = new Nevron.UI.WinForm.Controls.NCommand();
            this.CommandRemoveLibraryMaster = new Nevron.UI.WinForm.Controls.NCommand();
            this.progressBar1 = new Nevron.UI.WinForm.Controls.NProgressBar();
            this.nCommand5 = new Nevron.UI.WinForm.Controls.NCommand();
            this.panelProperty = new Nevron.UI.WinForm.Docking.NDockingPanel();
            this.propertyGrid = new Jalmenex.ExternalInterfaces.PropertyGridEx();
            this.nCommand13 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nTooltip1 = new Nevron.UI.WinForm.Controls.NTooltip();
            this.nuiManagerController1 = new Nevron.UI.WinForm.Controls.NUIManagerController();
            this.nCommand37 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand41 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand23 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand33 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand34 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand35 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand39 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand40 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand51 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand52 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand53 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand54 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand55 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand56 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand57 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand58 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand59 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand60 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand61 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand62 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand63 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand64 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand65 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand66 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand67 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand68 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand69 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand70 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand71 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand72 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand73 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand74 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand91 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand92 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand94 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand110 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand111 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand113 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand114 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand120 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand121 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand124 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand27 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand28 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand126 = new Nevron.UI.WinForm.Controls.NCommand();
            this.statusPanelPort = new ProgramRelayFBD.InfrastructureLayer.PresentationLayer.ClickableStatusPanel();
            this.statusNameDevice = new ProgramRelayFBD.InfrastructureLayer.PresentationLayer.ClickableStatusPanel();
            this.stripTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.nCommand14 = new Nevron.UI.WinForm.Controls.NCommand();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nCommandBarsManager1)).BeginInit();
            this.panelLibrary.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.libraryBrowser)).BeginInit();
            this.nuiPanel1.SuspendLayout();
            this.panelProperty.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuiManagerController1)).BeginInit();
            this.SuspendLayout();
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // dockManager
            // 
            this.dockManager.DocumentStyle.StripButtons = ((Nevron.UI.WinForm.Docking.DocumentStripButtons)((Nevron.UI.WinForm.Docking.DocumentStripButtons.Close | Nevron.UI.WinForm.Docking.DocumentStripButtons.VS2005Options)));
            this.dockManager.Form = this;
            this.dockManager.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Metro;
            this.dockManager.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.dockManager.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.dockManager.RootContainerZIndex = 0;
            this.dockManager.UndockToleranceSize = 2;
            nDockZone3.AddChild(this.dockManager.DocumentManager.DocumentViewHost);
            nDockZone3.AddChild(nDockZone4);
            nDockZone3.Name = "nDockZone1";
            nDockZone3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            nDockZone3.Index = 0;
            nDockZone4.AddChild(nDockingPanelHost1);
            nDockZone4.AddChild(nDockingPanelHost2);
            nDockZone4.Name = "nDockZone2";
            nDockZone4.Orientation = System.Windows.Forms.Orientation.Vertical;
            nDockZone4.Index = 1;
            nDockZone4.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 200);
            nDockingPanelHost1.AddChild(this.panelLibrary);
            nDockingPanelHost1.Name = "nDockZone3";
            nDockingPanelHost1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            nDockingPanelHost1.Index = 0;
            nDockingPanelHost1.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 229);
            nDockingPanelHost2.AddChild(this.panelProperty);
            nDockingPanelHost2.Name = "nDockZone4";
            nDockingPanelHost2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            nDockingPanelHost2.Index = 1;
            nDockingPanelHost2.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 214);
            this.dockManager.RootContainer.RootZone.AddChild(nDockZone3);
            this.dockManager.RootContainer.RootZone.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // nCommandBarsManager1
            // 
            this.nCommandBarsManager1.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            this.menuNew,
            this.menuOpen,
            this.menuSave,
            this.menuSaveAs,
            this.menuExit,
            this.menuReNumber,
            this.menuShowPanelLibrary,
            this.menuShowPanelProperty,
            this.menuPort,
            this.menuCompiler,
            this.menuInformation,
            this.menuAbout,
            this.menuReadWriteTime,
            this.menuGrid,
            this.menuScaleMore,
            this.menuScaleLess,
            this.menuScaleNone,
            this.menuCreateText,
            this.menuUndo,
            this.menuRedo,
            this.menuCreateVariableOut,
            this.menuCreateVariableIn,
            this.menuCreateConstant,
            this.menuCreateWriteToFB,
            this.menuDeleteElement,
            this.menuEditMacro,
            this.menuOpenMacro,
            this.menuSaveMacro,
            this.menuToBit,
            this.menuToInt,
            this.menuNewMacro,
            this.menuMacroSaveAs,
            this.menuExportToFile,
            this.menuImportMacro,
            this.menuFilterInput,
            this.menuLanguage,
            this.menuScheme,
            this.menuCopy,
            this.menuPaste,
            this.menuModeSimulator,
            this.menuStartSimulator,
            this.menuPauseSimulator,
            this.menuStepSimulator,
            this.menuStopSimulator,
            this.menuCreateNetReading,
            this.menuCreateNetWriting,
            this.menuPrint,
            this.menuToFloat,
            this.menuInfoOfNewVersion,
            this.menuCreateArrayVariableIn,
            this.menuWriteFirmware,
            this.menuNewConfig,
            this.menuSelectStatusPanels,
            this.menuCalibration,
            this.menuFeedback,
            this.menuOrderExecution,
            this.menuAutoUpdates,
            this.menuOnlineMacroes,
            this.menuExportElements,
            this.menuSetup,
            this.menuTableVariables,
            this.menuDeviceSettings,
            this.menuReadFromFb,
            this.menuProperties,
            this.projectPropertiesContext,
            this.menuOpenRecent});
            this.nCommandBarsManager1.EditorConfig.HasKeyboardButton = false;
            this.nCommandBarsManager1.EditorConfig.HasMenuOptionsButton = false;
            this.nCommandBarsManager1.EditorConfig.HasPaletteButton = false;
            this.nCommandBarsManager1.Palette.Scheme = Nevron.UI.WinForm.Controls.ColorScheme.Olive;
            this.nCommandBarsManager1.PaletteInheritance = Nevron.UI.WinForm.Controls.PaletteInheritance.BaseScheme;
            this.nCommandBarsManager1.ParentControl = this;
            this.nCommandBarsManager1.Ranges.AddRange(new Nevron.UI.WinForm.Controls.NRange[] {
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges1"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges2"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges3"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges4"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges5")))});
            this.nCommandBarsManager1.Toolbars.Add(this.nMenuBar1);
            this.nCommandBarsManager1.Toolbars.Add(this.nDockingToolbar1);
            this.nCommandBarsManager1.Toolbars.Add(this.nDockingToolbar2);
            this.nCommandBarsManager1.Toolbars.Add(this.nDockingToolbar3);
            this.nCommandBarsManager1.Toolbars.Add(this.toolbarSimulator);
            this.nCommandBarsManager1.Toolbars.Add(this.toolbarClock);
            this.nCommandBarsManager1.PreviewKeyDown += new System.Windows.Forms.KeyEventHandler(this.OnPreviewKeyDown);
            // 
            // menuNew
            // 
            this.menuNew.Properties.ID = 0;
            this.menuNew.Properties.ImageIndex = 1;
            this.menuNew.Properties.ImageList = this.imageList1;
            this.menuNew.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.N, System.Windows.Forms.Keys.Control);
            this.menuNew.Properties.Text = resources.GetString("resource.Text");
            this.menuNew.Properties.TooltipText = resources.GetString("resource.TooltipText");
            this.menuNew.RangeID = 0;
            this.menuNew.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnNewDocument);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "new2.gif");
            this.imageList1.Images.SetKeyName(1, "rundll32.gif");
            this.imageList1.Images.SetKeyName(2, "hxds.gif");
            this.imageList1.Images.SetKeyName(3, "reseditui.gif");
            this.imageList1.Images.SetKeyName(4, "info.gif");
            this.imageList1.Images.SetKeyName(5, "ok.gif");
            this.imageList1.Images.SetKeyName(6, "exclamation.gif");
            this.imageList1.Images.SetKeyName(7, "info.png");
            this.imageList1.Images.SetKeyName(8, "port.png");
            this.imageList1.Images.SetKeyName(9, "tmp.png");
            this.imageList1.Images.SetKeyName(10, "grid.png");
            this.imageList1.Images.SetKeyName(11, "Search-Add.gif");
            this.imageList1.Images.SetKeyName(12, "Search-Del.gif");
            this.imageList1.Images.SetKeyName(13, "Image.gif");
            this.imageList1.Images.SetKeyName(14, "logdlg 002.ico");
            this.imageList1.Images.SetKeyName(15, "imageres 030.gif");
            // 
            // menuOpen
            // 
            this.menuOpen.Properties.ID = 1;
            this.menuOpen.Properties.ImageIndex = 0;
            this.menuOpen.Properties.ImageList = this.imageList1;
            this.menuOpen.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
            this.menuOpen.Properties.Text = resources.GetString("resource.Text1");
            this.menuOpen.Properties.TooltipText = resources.GetString("resource.TooltipText1");
            this.menuOpen.RangeID = 0;
            this.menuOpen.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnOpenDocument);
            // 
            // menuSave
            // 
            this.menuSave.Properties.ImageIndex = 2;
            this.menuSave.Properties.ImageList = this.imageList1;
            this.menuSave.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control);
            this.menuSave.Properties.Text = resources.GetString("resource.Text2");
            this.menuSave.RangeID = 0;
            this.menuSave.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnSaveProject);
            // 
            // menuSaveAs
            // 
            this.menuSaveAs.Properties.Text = resources.GetString("resource.Text3");
            this.menuSaveAs.RangeID = 0;
            this.menuSaveAs.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnSaveAsProject);
            // 
            // menuExit
            // 
            this.menuExit.Properties.Text = resources.GetString("resource.Text4");
            this.menuExit.RangeID = 0;
            this.menuExit.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnExit);
            // 
            // menuReNumber
            // 
            this.menuReNumber.Properties.BeginGroup = true;
            this.menuReNumber.Properties.ImageIndex = 3;
            this.menuReNumber.Properties.ImageList = this.imageList1;
            this.menuReNumber.Properties.Text = resources.GetString("resource.Text5");
            this.menuReNumber.RangeID = 2;
            resources.ApplyResources(this.menuReNumber, "menuReNumber");
            this.menuReNumber.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnReNumberElements);
            // 
            // menuShowPanelLibrary
            // 
            this.menuShowPanelLibrary.Properties.BeginGroup = true;
            this.menuShowPanelLibrary.Properties.Text = resources.GetString("resource.Text6");
            this.menuShowPanelLibrary.RangeID = 1;
            // 
            // menuShowPanelProperty
            // 
            this.menuShowPanelProperty.Properties.Text = resources.GetString("resource.Text7");
            this.menuShowPanelProperty.RangeID = 1;
            // 
            // menuPort
            // 
            this.menuPort.Properties.ImageIndex = 8;
            this.menuPort.Properties.ImageList = this.imageList1;
            this.menuPort.Properties.Text = resources.GetString("resource.Text8");
            this.menuPort.RangeID = 3;
            this.menuPort.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnSettingPort);
            // 
            // menuCompiler
            // 
            this.menuCompiler.Properties.BeginGroup = true;
            this.menuCompiler.Properties.ImageIndex = 15;
            this.menuCompiler.Properties.ImageList = this.imageList1;
            this.menuCompiler.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.Control);
            this.menuCompiler.Properties.Text = resources.GetString("resource.Text9");
            this.menuCompiler.RangeID = 3;
            this.menuCompiler.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnProgramming);
            // 
            // menuInformation
            // 
            this.menuInformation.Properties.BeginGroup = true;
            this.menuInformation.Properties.ImageIndex = 7;
            this.menuInformation.Properties.ImageList = this.imageList1;
            this.menuInformation.Properties.Text = resources.GetString("resource.Text10");
            this.menuInformation.Properties.TooltipText = resources.GetString("resource.TooltipText2");
            this.menuInformation.RangeID = 3;
            this.menuInformation.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnInformationDevice);
            // 
            // menuAbout
            // 
            this.menuAbout.Properties.ImageIndex = 9;
            this.menuAbout.Properties.ImageList = this.imageList1;
            this.menuAbout.Properties.Text = resources.GetString("resource.Text11");
            this.menuAbout.RangeID = 4;
            this.menuAbout.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnAbout);
            // 
            // menuReadWriteTime
            // 
            this.menuReadWriteTime.Properties.Text = resources.GetString("resource.Text12");
            this.menuReadWriteTime.RangeID = 3;
            this.menuReadWriteTime.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnReadWriteTime);
            // 
            // menuGrid
            // 
            this.menuGrid.Properties.ImageIndex = 10;
            this.menuGrid.Properties.ImageList = this.imageList1;
            this.menuGrid.Properties.Text = resources.GetString("resource.Text13");
            this.menuGrid.Properties.TooltipText = resources.GetString("resource.TooltipText3");
            this.menuGrid.RangeID = 1;
            // 
            // menuScaleMore
            // 
            this.menuScaleMore.Properties.ImageIndex = 11;
            this.menuScaleMore.Properties.ImageList = this.imageList1;
            this.menuScaleMore.Properties.Text = resources.GetString("resource.Text14");
            // 
            // menuScaleLess
            // 
            this.menuScaleLess.Properties.ImageIndex = 12;
            this.menuScaleLess.Properties.ImageList = this.imageList1;
            this.menuScaleLess.Properties.Text = resources.GetString("resource.Text15");
            // 
            // menuScaleNone
            // 
            this.menuScaleNone.Properties.ImageIndex = 13;
            this.menuScaleNone.Properties.ImageList = this.imageList1;
            this.menuScaleNone.Properties.Text = resources.GetString("resource.Text16");
            // 
            // menuCreateText
            // 
            this.menuCreateText.Properties.ImageIndex = 0;
            this.menuCreateText.Properties.ImageList = this.imageList2;
            this.menuCreateText.Properties.Text = resources.GetString("resource.Text17");
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "comment.gif");
            // 
            // menuUndo
            // 
            this.menuUndo.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Undo_16;
            this.menuUndo.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
            this.menuUndo.Properties.Text = resources.GetString("resource.Text18");
            this.menuUndo.RangeID = 1;
            this.menuUndo.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnUndo);
            // 
            // menuRedo
            // 
            this.menuRedo.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Redo_16;
            this.menuRedo.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
            this.menuRedo.Properties.Text = resources.GetString("resource.Text19");
            this.menuRedo.RangeID = 1;
            this.menuRedo.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnRedo);
            // 
            // menuCreateVariableOut
            // 
            this.menuCreateVariableOut.Properties.ImageIndex = 1;
            this.menuCreateVariableOut.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesWriting_16;
            this.menuCreateVariableOut.Properties.Text = resources.GetString("resource.Text20");
            // 
            // menuCreateVariableIn
            // 
            this.menuCreateVariableIn.Properties.ImageIndex = 2;
            this.menuCreateVariableIn.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesReading_16;
            this.menuCreateVariableIn.Properties.Text = resources.GetString("resource.Text21");
            // 
            // menuCreateConstant
            // 
            this.menuCreateConstant.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image")));
            this.menuCreateConstant.Properties.Text = resources.GetString("resource.Text22");
            // 
            // menuCreateWriteToFB
            // 
            this.menuCreateWriteToFB.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.WriteToFB_16;
            this.menuCreateWriteToFB.Properties.Text = resources.GetString("resource.Text23");
            // 
            // menuDeleteElement
            // 
            this.menuDeleteElement.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Delete_16;
            this.menuDeleteElement.Properties.Text = resources.GetString("resource.Text24");
            this.menuDeleteElement.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnDeleteElement);
            // 
            // menuEditMacro
            // 
            this.menuEditMacro.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image1")));
            // 
            // menuOpenMacro
            // 
            this.menuOpenMacro.Properties.Text = resources.GetString("resource.Text25");
            this.menuOpenMacro.RangeID = 0;
            // 
            // menuSaveMacro
            // 
            this.menuSaveMacro.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Exclamation_24;
            this.menuSaveMacro.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt);
            this.menuSaveMacro.Properties.Text = resources.GetString("resource.Text26");
            this.menuSaveMacro.RangeID = 0;
            this.menuSaveMacro.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnSaveDocument);
            // 
            // menuToBit
            // 
            this.menuToBit.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToBit_16;
            this.menuToBit.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.B, System.Windows.Forms.Keys.Alt);
            this.menuToBit.Properties.Text = resources.GetString("resource.Text27");
            this.menuToBit.Properties.TooltipText = resources.GetString("resource.TooltipText4");
            // 
            // menuToInt
            // 
            this.menuToInt.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToInt_16;
            this.menuToInt.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.I, System.Windows.Forms.Keys.Alt);
            this.menuToInt.Properties.Text = resources.GetString("resource.Text28");
            // 
            // menuNewMacro
            // 
            this.menuNewMacro.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Exclamation_24;
            this.menuNewMacro.Properties.Text = resources.GetString("resource.Text7");
            this.menuNewMacro.Properties.TooltipText = resources.GetString("resource.TooltipText2");
            this.menuNewMacro.RangeID = 0;
            this.menuNewMacro.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnNewMacro);
            // 
            // menuMacroSaveAs
            // 
            this.menuMacroSaveAs.Properties.Text = resources.GetString("resource.Text30");
            this.menuMacroSaveAs.Properties.TooltipText = resources.GetString("resource.TooltipText6");
            this.menuMacroSaveAs.RangeID = 0;
            // 
            // menuExportToFile
            // 
            this.menuExportToFile.Properties.Text = resources.GetString("resource.Text31");
            this.menuExportToFile.RangeID = 0;
            this.menuExportToFile.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnExportToFile);
            // 
            // menuImportMacro
            // 
            this.menuImportMacro.Properties.Text = resources.GetString("resource.Text32");
            this.menuImportMacro.RangeID = 0;
            this.menuImportMacro.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnImportMacro);
            // 
            // menuFilterInput
            // 
            this.menuFilterInput.Properties.Text = resources.GetString("resource.Text33");
            this.menuFilterInput.RangeID = 3;
            // 
            // menuLanguage
            // 
            this.menuLanguage.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            this.menuRus,
            this.menuGer});
            this.menuLanguage.Properties.Text = resources.GetString("resource.Text36");
            this.menuLanguage.Properties.TooltipText = resources.GetString("resource.TooltipText7");
            this.menuLanguage.RangeID = 2;
            // 
            // menuRus
            // 
            this.menuRus.Properties.Text = resources.GetString("resource.Text34");
            // 
            // menuGer
            // 
            this.menuGer.Properties.Text = resources.GetString("resource.Text35");
            // 
            // menuScheme
            // 
            this.menuScheme.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            this.menuArctic,
            this.menuCorporate,
            this.menuDesert,
            this.menuGold,
            this.menuGrayScale,
            this.menuLunaBlue,
            this.menuLunaOlive,
            this.menuLunaSilver,
            this.menuOcean,
            this.menuOffice2007Aqua,
            this.menuStandard,
            this.menuSunset,
            this.menuVistaPlus,
            this.menuWood});
            this.menuScheme.Properties.Text = resources.GetString("resource.Text51");
            this.menuScheme.RangeID = 1;
            // 
            // menuArctic
            // 
            this.menuArctic.Properties.Text = resources.GetString("resource.Text37");
            // 
            // menuCorporate
            // 
            this.menuCorporate.Properties.Text = resources.GetString("resource.Text38");
            // 
            // menuDesert
            // 
            this.menuDesert.Properties.Text = resources.GetString("resource.Text39");
            // 
            // menuGold
            // 
            this.menuGold.Properties.Text = resources.GetString("resource.Text40");
            // 
            // menuGrayScale
            // 
            this.menuGrayScale.Properties.Text = resources.GetString("resource.Text41");
            // 
            // menuLunaBlue
            // 
            this.menuLunaBlue.Properties.Text = resources.GetString("resource.Text42");
            // 
            // menuLunaOlive
            // 
            this.menuLunaOlive.Properties.Text = resources.GetString("resource.Text43");
            // 
            // menuLunaSilver
            // 
            this.menuLunaSilver.Properties.Text = resources.GetString("resource.Text44");
            // 
            // menuOcean
            // 
            this.menuOcean.Properties.Text = resources.GetString("resource.Text45");
            // 
            // menuOffice2007Aqua
            // 
            this.menuOffice2007Aqua.Properties.Text = resources.GetString("resource.Text46");
            // 
            // menuStandard
            // 
            this.menuStandard.Properties.Text = resources.GetString("resource.Text47");
            // 
            // menuSunset
            // 
            this.menuSunset.Properties.Text = resources.GetString("resource.Text48");
            // 
            // menuVistaPlus
            // 
            this.menuVistaPlus.Properties.Text = resources.GetString("resource.Text49");
            // 
            // menuWood
            // 
            this.menuWood.Properties.Text = resources.GetString("resource.Text50");
            // 
            // menuCopy
            // 
            this.menuCopy.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Copy_16;
            this.menuCopy.Properties.Text = resources.GetString("resource.Text52");
            this.menuCopy.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnCopy);
            // 
            // menuPaste
            // 
            this.menuPaste.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Paste_16;
            this.menuPaste.Properties.Text = resources.GetString("resource.Text53");
            this.menuPaste.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnPaste);
            // 
            // menuModeSimulator
            // 
            this.menuModeSimulator.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Simulation_16;
            this.menuModeSimulator.Properties.Text = resources.GetString("resource.Text54");
            this.menuModeSimulator.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnModeSimulator);
            // 
            // menuStartSimulator
            // 
            this.menuStartSimulator.Properties.Text = resources.GetString("resource.Text55");
            this.menuStartSimulator.Properties.TooltipText = resources.GetString("resource.TooltipText8");
            this.menuStartSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F6, System.Windows.Forms.Keys.None);
            resources.ApplyResources(this.menuStartSimulator, "menuStartSimulator");
            this.menuStartSimulator.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnStartSimulator);
            // 
            // menuPauseSimulator
            // 
            this.menuPauseSimulator.Properties.Text = resources.GetString("resource.Text56");
            this.menuPauseSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F8, System.Windows.Forms.Keys.None);
            this.menuPauseSimulator.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnPauseSimulator);
            // 
            // menuStepSimulator
            // 
            this.menuStepSimulator.Properties.Text = resources.GetString("resource.Text57");
            this.menuStepSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F10, System.Windows.Forms.Keys.None);
            this.menuStepSimulator.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnStepSimulator);
            // 
            // menuStopSimulator
            // 
            this.menuStopSimulator.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Stop_16;
            this.menuStopSimulator.Properties.Text = resources.GetString("resource.Text58");
            this.menuStopSimulator.Properties.TooltipText = resources.GetString("resource.TooltipText9");
            this.menuStopSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.None);
            this.menuStopSimulator.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnStopSimulator);
            // 
            // menuCreateNetReading
            // 
            this.menuCreateNetReading.Properties.Text = resources.GetString("resource.Text59");
            // 
            // menuCreateNetWriting
            // 
            this.menuCreateNetWriting.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesNetworkWriting_16;
            this.menuCreateNetWriting.Properties.Text = resources.GetString("resource.Text60");
            // 
            // menuPrint
            // 
            this.menuPrint.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Print_16;
            this.menuPrint.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
            this.menuPrint.Properties.Text = resources.GetString("resource.Text61");
            this.menuPrint.RangeID = 0;
            this.menuPrint.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnPrinting);
            // 
            // menuToFloat
            // 
            this.menuToFloat.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToFloat_16;
            this.menuToFloat.Properties.Text = resources.GetString("resource.Text62");
            // 
            // menuInfoOfNewVersion
            // 
            this.menuInfoOfNewVersion.Properties.Text = resources.GetString("resource.Text63");
            this.menuInfoOfNewVersion.RangeID = 4;
            this.menuInfoOfNewVersion.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnInfoOfNewVersion);
            // 
            // menuCreateArrayVariableIn
            // 
            this.menuCreateArrayVariableIn.Properties.Text = resources.GetString("resource.Text64");
            // 
            // menuWriteFirmware
            // 
            this.menuWriteFirmware.Properties.Text = resources.GetString("resource.Text65");
            this.menuWriteFirmware.RangeID = 3;
            this.menuWriteFirmware.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnWriteFirmware);
            // 
            // menuNewConfig
            // 
            this.menuNewConfig.Properties.Text = resources.GetString("resource.Text66");
            this.menuNewConfig.RangeID = 0;
            // 
            // menuSelectStatusPanels
            // 
            this.menuSelectStatusPanels.Properties.Text = resources.GetString("resource.Text67");
            this.menuSelectStatusPanels.RangeID = 1;
            // 
            // menuCalibration
            // 
            this.menuCalibration.Properties.Text = resources.GetString("resource.Text68");
            this.menuCalibration.RangeID = 3;
            this.menuCalibration.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnCalibratingDevice);
            // 
            // menuFeedback
            // 
            this.menuFeedback.Properties.Text = resources.GetString("resource.Text69");
            this.menuFeedback.Properties.TooltipText = resources.GetString("resource.TooltipText10");
            // 
            // menuOrderExecution
            // 
            this.menuOrderExecution.Properties.Text = resources.GetString("resource.Text70");
            this.menuOrderExecution.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnShowOrderExecution);
            // 
            // menuAutoUpdates
            // 
            this.menuAutoUpdates.Properties.Text = resources.GetString("resource.Text71");
            this.menuAutoUpdates.RangeID = 2;
            // 
            // menuOnlineMacroes
            // 
            this.menuOnlineMacroes.Properties.Text = resources.GetString("resource.Text72");
            this.menuOnlineMacroes.RangeID = 0;
            this.menuOnlineMacroes.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnShowComponentManager);
            // 
            // menuExportElements
            // 
            this.menuExportElements.Properties.Text = resources.GetString("resource.Text73");
            this.menuExportElements.RangeID = 5;
            this.menuExportElements.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnExportElements);
            // 
            // menuSetup
            // 
            this.menuSetup.Properties.Text = resources.GetString("resource.Text74");
            this.menuSetup.RangeID = 5;
            this.menuSetup.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnSetupEditorProjects);
            // 
            // menuTableVariables
            // 
            this.menuTableVariables.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            this.nCommandContext1});
            this.menuTableVariables.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesTable_16;
            this.menuTableVariables.Properties.Text = resources.GetString("resource.Text75");
            this.menuTableVariables.RangeID = 2;
            this.menuTableVariables.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.V, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this.menuTableVariables.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnTableVariables);
            // 
            // menuDeviceSettings
            // 
            this.menuDeviceSettings.Properties.BeginGroup = true;
            this.menuDeviceSettings.Properties.Text = resources.GetString("resource.Text76");
            this.menuDeviceSettings.RangeID = 3;
            // 
            // menuReadFromFb
            // 
            this.menuReadFromFb.Properties.Text = resources.GetString("resource.Text77");
            // 
            // menuProperties
            // 
            this.menuProperties.Properties.BeginGroup = true;
            this.menuProperties.Properties.Text = resources.GetString("resource.Text78");
            // 
            // projectPropertiesContext
            // 
            this.projectPropertiesContext.Properties.Text = resources.GetString("resource.Text79");
            this.projectPropertiesContext.RangeID = 0;
            this.projectPropertiesContext.Executed += new Nevron.UI.WinForm.Controls.CommandContextEventHandler(this.OnProjectPropertiesClick);
            // 
            // nMenuBar1
            // 
            this.nMenuBar1.AutoDropDownDelay = false;
            this.nMenuBar1.BackgroundType = Nevron.UI.WinForm.Controls.BackgroundType.Solid;
            this.nMenuBar1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand1,
            this.viewCommand,
            this.nCommand21,
            this.nCommand17,
            this.applicationSettingsCommand,
            this._pluginsGroupCommand,
            this.nCommand20});
            this.nMenuBar1.DefaultCommandStyle = Nevron.UI.WinForm.Controls.CommandStyle.Text;
            this.nMenuBar1.DefaultLocation = new System.Drawing.Point(0, 0);
            this.nMenuBar1.HasGripper = false;
            this.nMenuBar1.HasPendantCommand = false;
            this.nMenuBar1.Moveable = false;
            this.nMenuBar1.Name = "nMenuBar1";
            this.nMenuBar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaSilver;
            this.nMenuBar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.nMenuBar1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(239)))), ((int)(((byte)(226)))));
            this.nMenuBar1.PrefferedRowIndex = 0;
            this.nMenuBar1.RowIndex = 0;
            this.nMenuBar1.ShowTooltips = false;
            resources.ApplyResources(this.nMenuBar1, "nMenuBar1");
            // 
            // nCommand1
            // 
            this.nCommand1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand2,
            this.changeTargetCommand,
            this.nCommand123,
            this.nCommand7,
            this.nCommand44,
            this.nCommand8,
            this.nCommand10,
            this.createKeyFileCommand,
            this.nCommand42,
            this.nCommand43,
            this.nCommand36,
            this.nCommand125,
            this.nCommand116,
            this.menuRecentFile,
            this.nCommand11});
            this.nCommand1.Properties.BeginGroup = true;
            this.nCommand1.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.nCommand1.Properties.Text = resources.GetString("resource.Text96");
            // 
            // nCommand2
            // 
            this.nCommand2.Context = this.menuNew;
            this.nCommand2.Properties.ID = 0;
            this.nCommand2.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.New_16;
            this.nCommand2.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.N, System.Windows.Forms.Keys.Control);
            this.nCommand2.Properties.Text = resources.GetString("resource.Text80");
            this.nCommand2.Properties.TooltipText = resources.GetString("resource.TooltipText11");
            // 
            // changeTargetCommand
            // 
            this.changeTargetCommand.Properties.Text = resources.GetString("resource.Text81");
            this.changeTargetCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnChangeTargetPlatform);
            // 
            // nCommand123
            // 
            this.nCommand123.Context = this.menuNewConfig;
            this.nCommand123.Properties.Text = resources.GetString("resource.Text82");
            this.nCommand123.Properties.Visible = false;
            // 
            // nCommand7
            // 
            this.nCommand7.Context = this.menuOpen;
            this.nCommand7.Properties.ID = 1;
            this.nCommand7.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Open_16;
            this.nCommand7.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
            this.nCommand7.Properties.Text = resources.GetString("resource.Text83");
            this.nCommand7.Properties.TooltipText = resources.GetString("resource.TooltipText12");
            // 
            // nCommand44
            // 
            this.nCommand44.Context = this.menuSaveMacro;
            this.nCommand44.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt);
            this.nCommand44.Properties.Text = resources.GetString("resource.Text84");
            // 
            // nCommand8
            // 
            this.nCommand8.Context = this.menuSave;
            this.nCommand8.Enabled = false;
            this.nCommand8.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Save_16;
            this.nCommand8.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control);
            this.nCommand8.Properties.Text = resources.GetString("resource.Text85");
            // 
            // nCommand10
            // 
            this.nCommand10.Context = this.menuSaveAs;
            this.nCommand10.Properties.Text = resources.GetString("resource.Text86");
            // 
            // createKeyFileCommand
            // 
            this.createKeyFileCommand.Properties.Text = resources.GetString("resource.Text87");
            this.createKeyFileCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateKeyFileClick);
            // 
            // nCommand42
            // 
            this.nCommand42.Context = this.menuNewMacro;
            this.nCommand42.Enabled = false;
            this.nCommand42.Properties.BeginGroup = true;
            this.nCommand42.Properties.Text = resources.GetString("resource.Text88");
            this.nCommand42.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.M, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this.nCommand42.Properties.TooltipText = resources.GetString("resource.TooltipText13");
            // 
            // nCommand43
            // 
            this.nCommand43.Context = this.menuImportMacro;
            this.nCommand43.Properties.Text = resources.GetString("resource.Text90");
            // 
            // nCommand36
            // 
            this.nCommand36.Context = this.menuExportToFile;
            this.nCommand36.Properties.Text = resources.GetString("resource.Text91");
            // 
            // nCommand125
            // 
            this.nCommand125.Context = this.menuOnlineMacroes;
            this.nCommand125.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Components_16;
            this.nCommand125.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.C, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this.nCommand125.Properties.Text = resources.GetString("resource.Text92");
            // 
            // nCommand116
            // 
            this.nCommand116.Context = this.menuPrint;
            this.nCommand116.Enabled = false;
            this.nCommand116.Properties.BeginGroup = true;
            this.nCommand116.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Print_16;
            this.nCommand116.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
            this.nCommand116.Properties.Text = resources.GetString("resource.Text93");
            // 
            // menuRecentFile
            // 
            this.menuRecentFile.Context = this.menuOpenRecent;
            this.menuRecentFile.Enabled = false;
            this.menuRecentFile.Properties.BeginGroup = true;
            this.menuRecentFile.Properties.Text = resources.GetString("resource.Text94");
            // 
            // nCommand11
            // 
            this.nCommand11.Context = this.menuExit;
            this.nCommand11.Properties.BeginGroup = true;
            this.nCommand11.Properties.Text = resources.GetString("resource.Text95");
            // 
            // viewCommand
            // 
            this.viewCommand.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand93,
            this.nCommand95,
            this.commandStatusPanels});
            this.viewCommand.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.viewCommand.Properties.Text = resources.GetString("resource.Text100");
            // 
            // nCommand93
            // 
            this.nCommand93.Context = this.menuUndo;
            this.nCommand93.Enabled = false;
            this.nCommand93.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Undo_16;
            this.nCommand93.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
            this.nCommand93.Properties.Text = resources.GetString("resource.Text97");
            // 
            // nCommand95
            // 
            this.nCommand95.Context = this.menuRedo;
            this.nCommand95.Enabled = false;
            this.nCommand95.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Redo_16;
            this.nCommand95.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
            this.nCommand95.Properties.Text = resources.GetString("resource.Text98");
            // 
            // commandStatusPanels
            // 
            this.commandStatusPanels.Context = this.menuSelectStatusPanels;
            this.commandStatusPanels.Properties.BeginGroup = true;
            this.commandStatusPanels.Properties.Text = resources.GetString("resource.Text99");
            // 
            // nCommand21
            // 
            this.nCommand21.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand24,
            this.nCommand122,
            this.nCommand22,
            this.nCommand129,
            this.nCommand26,
            this.nCommand29,
            this.commandDeviceSettings,
            this.nCommand19});
            this.nCommand21.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.nCommand21.Properties.Text = resources.GetString("resource.Text109");
            // 
            // nCommand24
            // 
            this.nCommand24.Context = this.menuCompiler;
            this.nCommand24.Enabled = false;
            this.nCommand24.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceWrite_16;
            this.nCommand24.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.Control);
            this.nCommand24.Properties.Text = resources.GetString("resource.Text101");
            // 
            // nCommand122
            // 
            this.nCommand122.Context = this.menuWriteFirmware;
            this.nCommand122.Properties.Text = resources.GetString("resource.Text102");
            // 
            // nCommand22
            // 
            this.nCommand22.Context = this.menuInformation;
            this.nCommand22.Enabled = false;
            this.nCommand22.Properties.BeginGroup = true;
            this.nCommand22.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceInfo_16;
            this.nCommand22.Properties.Text = resources.GetString("resource.Text103");
            this.nCommand22.Properties.TooltipText = resources.GetString("resource.TooltipText14");
            // 
            // nCommand129
            // 
            this.nCommand129.Context = this.menuTableVariables;
            this.nCommand129.Enabled = false;
            this.nCommand129.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.V, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this.nCommand129.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesTable_16;
            this.nCommand129.Properties.Text = resources.GetString("resource.Text104");
            // 
            // nCommand26
            // 
            this.nCommand26.Context = this.menuReadWriteTime;
            this.nCommand26.Properties.Text = resources.GetString("resource.Text105");
            this.nCommand26.Properties.Visible = false;
            // 
            // nCommand29
            // 
            this.nCommand29.Context = this.menuCalibration;
            this.nCommand29.Properties.Text = resources.GetString("resource.Text106");
            // 
            // commandDeviceSettings
            // 
            this.commandDeviceSettings.Properties.BeginGroup = true;
            this.commandDeviceSettings.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceSet_16;
            this.commandDeviceSettings.Properties.Text = resources.GetString("resource.Text107");
            this.commandDeviceSettings.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this.commandDeviceSettings.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnDeviceSettingsClick);
            // 
            // nCommand19
            // 
            this.nCommand19.Context = this.menuPort;
            this.nCommand19.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConnectionSerial_16;
            this.nCommand19.Properties.ImageList = this.imageList1;
            this.nCommand19.Properties.Text = resources.GetString("resource.Text108");
            // 
            // nCommand17
            // 
            this.nCommand17.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand15,
            this.nCommand117,
            this.commandLanguages,
            this.offlineModeCommand});
            this.nCommand17.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.nCommand17.Properties.Text = resources.GetString("resource.Text114");
            // 
            // applicationSettingsCommand
            // 
            this.applicationSettingsCommand.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.applicationSettingsCommand.Properties.Text = resources.GetString("resource.ApplicationSettings");
            this.applicationSettingsCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnApplicationSettingsClick);
            // 
            // nCommand15
            // 
            this.nCommand15.Context = this.menuReNumber;
            this.nCommand15.Enabled = false;
            this.nCommand15.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ReassignNumbers_16;
            this.nCommand15.Properties.Text = resources.GetString("resource.Text110");
            // 
            // nCommand117
            // 
            this.nCommand117.Context = this.menuModeSimulator;
            this.nCommand117.Enabled = false;
            this.nCommand117.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Simulation_16;
            this.nCommand117.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F5, System.Windows.Forms.Keys.Shift);
            this.nCommand117.Properties.Text = resources.GetString("resource.Text111");
            // 
            // commandLanguages
            // 
            this.commandLanguages.Context = this.menuLanguage;
            this.commandLanguages.Properties.Text = resources.GetString("resource.Text112");
            this.commandLanguages.Properties.Visible = false;
            // 
            // offlineModeCommand
            // 
            this.offlineModeCommand.Properties.Text = resources.GetString("resource.Text113");
            this.offlineModeCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnOfflineModeClick);
            this.offlineModeCommand.QueryUIState += new Nevron.UI.WinForm.Controls.QueryCommandUIStateEventHandler(this.OnOfflineModeQueryUIState);
            // 
            // _pluginsGroupCommand
            // 
            this._pluginsGroupCommand.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this._pluginsCommand});
            this._pluginsGroupCommand.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this._pluginsGroupCommand.Properties.Text = resources.GetString("resource.Text116");
            // 
            // _pluginsCommand
            // 
            this._pluginsCommand.Properties.Text = resources.GetString("resource.Text115");
            this._pluginsCommand.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this._pluginsCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnPluginDialogCommand);
            // 
            // nCommand20
            // 
            this.nCommand20.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand12,
            this.nCommand16,
            this.nCommand127,
            this.nCommand119,
            this.nCommand25});
            this.nCommand20.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.nCommand20.Properties.Text = resources.GetString("resource.Text122");
            // 
            // nCommand12
            // 
            this.nCommand12.Checked = true;
            this.nCommand12.Properties.Text = resources.GetString("resource.Text117");
            this.nCommand12.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnAutoCheckUpdatesClick);
            this.nCommand12.QueryUIState += new Nevron.UI.WinForm.Controls.QueryCommandUIStateEventHandler(this.OnQueryStateAutoUpdates);
            // 
            // nCommand16
            // 
            this.nCommand16.Properties.Text = resources.GetString("resource.Text118");
            // 
            // nCommand127
            // 
            this.nCommand127.Properties.BeginGroup = true;
            this.nCommand127.Properties.Text = resources.GetString("resource.Text119");
            this.nCommand127.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnHelp);
            // 
            // nCommand119
            // 
            this.nCommand119.Context = this.menuInfoOfNewVersion;
            this.nCommand119.Properties.Text = resources.GetString("resource.Text120");
            // 
            // nCommand25
            // 
            this.nCommand25.Context = this.menuAbout;
            this.nCommand25.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.About_16;
            this.nCommand25.Properties.ImageList = this.imageList1;
            this.nCommand25.Properties.Text = resources.GetString("resource.Text121");
            // 
            // nDockingToolbar1
            // 
            this.nDockingToolbar1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand6,
            this.nCommand4,
            this.nCommand9,
            this.nCommand115,
            this.nCommand75,
            this.nCommand90,
            this.nCommand96,
            this.nCommand97,
            this.nCommand31,
            this.nCommand3,
            this.deviceSettingsToolbarCommand,
            this.nCommand132});
            this.nDockingToolbar1.DefaultLocation = new System.Drawing.Point(0, 26);
            this.nDockingToolbar1.ImageSize = new System.Drawing.Size(24, 24);
            this.nDockingToolbar1.Name = "nDockingToolbar1";
            this.nDockingToolbar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaSilver;
            this.nDockingToolbar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.nDockingToolbar1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(239)))), ((int)(((byte)(226)))));
            this.nDockingToolbar1.PrefferedRowIndex = 1;
            this.nDockingToolbar1.RowIndex = 1;
            resources.ApplyResources(this.nDockingToolbar1, "nDockingToolbar1");
            // 
            // nCommand6
            // 
            this.nCommand6.Context = this.menuNew;
            this.nCommand6.Properties.ID = 0;
            this.nCommand6.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.New_24;
            this.nCommand6.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.N, System.Windows.Forms.Keys.Control);
            this.nCommand6.Properties.Text = resources.GetString("resource.Text123");
            this.nCommand6.Properties.TooltipText = resources.GetString("resource.TooltipText15");
            // 
            // nCommand4
            // 
            this.nCommand4.Context = this.menuOpen;
            this.nCommand4.Properties.ID = 1;
            this.nCommand4.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Open_24;
            this.nCommand4.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
            this.nCommand4.Properties.Text = resources.GetString("resource.Text124");
            this.nCommand4.Properties.TooltipText = resources.GetString("resource.TooltipText16");
            // 
            // nCommand9
            // 
            this.nCommand9.Context = this.menuSave;
            this.nCommand9.Enabled = false;
            this.nCommand9.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Save_24;
            this.nCommand9.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control);
            this.nCommand9.Properties.Text = resources.GetString("resource.Text125");
            // 
            // nCommand115
            // 
            this.nCommand115.Context = this.menuPrint;
            this.nCommand115.Enabled = false;
            this.nCommand115.Properties.BeginGroup = true;
            this.nCommand115.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Print_24;
            this.nCommand115.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
            this.nCommand115.Properties.Text = resources.GetString("resource.Text126");
            this.nCommand115.Properties.TooltipText = resources.GetString("resource.TooltipText17");
            // 
            // nCommand75
            // 
            this.nCommand75.Context = this.menuCopy;
            this.nCommand75.Enabled = false;
            this.nCommand75.Properties.BeginGroup = true;
            this.nCommand75.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Copy_24;
            this.nCommand75.Properties.Text = resources.GetString("resource.Text127");
            // 
            // nCommand90
            // 
            this.nCommand90.Context = this.menuPaste;
            this.nCommand90.Enabled = false;
            this.nCommand90.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Paste_24;
            this.nCommand90.Properties.Text = resources.GetString("resource.Text128");
            // 
            // nCommand96
            // 
            this.nCommand96.Context = this.menuUndo;
            this.nCommand96.Enabled = false;
            this.nCommand96.Properties.BeginGroup = true;
            this.nCommand96.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Undo_24;
            this.nCommand96.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
            this.nCommand96.Properties.Text = resources.GetString("resource.Text129");
            this.nCommand96.Properties.TooltipText = resources.GetString("resource.TooltipText18");
            // 
            // nCommand97
            // 
            this.nCommand97.Context = this.menuRedo;
            this.nCommand97.Enabled = false;
            this.nCommand97.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Redo_24;
            this.nCommand97.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
            this.nCommand97.Properties.Text = resources.GetString("resource.Text130");
            this.nCommand97.Properties.TooltipText = resources.GetString("resource.TooltipText19");
            // 
            // nCommand31
            // 
            this.nCommand31.Context = this.menuCompiler;
            this.nCommand31.Enabled = false;
            this.nCommand31.Properties.BeginGroup = true;
            this.nCommand31.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceWrite_24;
            this.nCommand31.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.Control);
            this.nCommand31.Properties.Text = resources.GetString("resource.Text131");
            // 
            // nCommand3
            // 
            this.nCommand3.Context = this.menuInformation;
            this.nCommand3.Enabled = false;
            this.nCommand3.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceInfo_24;
            this.nCommand3.Properties.Text = resources.GetString("resource.Text132");
            // 
            // deviceSettingsToolbarCommand
            // 
            this.deviceSettingsToolbarCommand.Enabled = false;
            this.deviceSettingsToolbarCommand.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceSet_24;
            this.deviceSettingsToolbarCommand.Properties.Text = resources.GetString("resource.Text133");
            this.deviceSettingsToolbarCommand.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this.deviceSettingsToolbarCommand.Properties.TooltipText = resources.GetString("resource.TooltipText20");
            this.deviceSettingsToolbarCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnDeviceSettingsClick);
            // 
            // nCommand132
            // 
            this.nCommand132.Context = this.menuTableVariables;
            this.nCommand132.Enabled = false;
            this.nCommand132.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.V, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            this.nCommand132.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesTable_24;
            this.nCommand132.Properties.Text = resources.GetString("resource.Text134");
            // 
            // nDockingToolbar2
            // 
            this.nDockingToolbar2.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand98,
            this.onlineDebuggingCommand,
            this.commandOrderExecution,
            this.nCommand32});
            this.nDockingToolbar2.DefaultLocation = new System.Drawing.Point(0, 61);
            this.nDockingToolbar2.ImageSize = new System.Drawing.Size(24, 24);
            this.nDockingToolbar2.Name = "nDockingToolbar2";
            this.nDockingToolbar2.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaSilver;
            this.nDockingToolbar2.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.nDockingToolbar2.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(239)))), ((int)(((byte)(226)))));
            this.nDockingToolbar2.PrefferedRowIndex = 2;
            this.nDockingToolbar2.RowIndex = 2;
            resources.ApplyResources(this.nDockingToolbar2, "nDockingToolbar2");
            // 
            // nCommand98
            // 
            this.nCommand98.Context = this.menuModeSimulator;
            this.nCommand98.Enabled = false;
            this.nCommand98.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Simulation_24;
            this.nCommand98.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F5, System.Windows.Forms.Keys.Shift);
            this.nCommand98.Properties.Text = resources.GetString("resource.Text135");
            // 
            // onlineDebuggingCommand
            // 
            this.onlineDebuggingCommand.Enabled = false;
            this.onlineDebuggingCommand.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Debug_24;
            this.onlineDebuggingCommand.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F5, System.Windows.Forms.Keys.Control);
            this.onlineDebuggingCommand.Properties.Text = resources.GetString("resource.Text136");
            this.onlineDebuggingCommand.Properties.TooltipText = resources.GetString("resource.TooltipText21");
            this.onlineDebuggingCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnSwitchOnlineDebugging);
            // 
            // commandOrderExecution
            // 
            this.commandOrderExecution.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand107,
            this.commandOrderOutput});
            this.commandOrderExecution.Context = this.menuOrderExecution;
            this.commandOrderExecution.Enabled = false;
            this.commandOrderExecution.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Output_24;
            this.commandOrderExecution.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Image;
            this.commandOrderExecution.Properties.Text = resources.GetString("resource.Text139");
            this.commandOrderExecution.Properties.TooltipText = resources.GetString("resource.TooltipText22");
            // 
            // nCommand107
            // 
            this.nCommand107.Properties.ID = 0;
            this.nCommand107.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Feadback_24;
            this.nCommand107.Properties.Text = resources.GetString("resource.Text137");
            this.nCommand107.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnSelectOrderExecution);
            // 
            // commandOrderOutput
            // 
            this.commandOrderOutput.Checked = true;
            this.commandOrderOutput.Properties.ID = 2;
            this.commandOrderOutput.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Output_24;
            this.commandOrderOutput.Properties.Text = resources.GetString("resource.Text138");
            this.commandOrderOutput.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnSelectOrderExecution);
            // 
            // nCommand32
            // 
            this.nCommand32.Context = this.menuReNumber;
            this.nCommand32.Enabled = false;
            this.nCommand32.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ReassignNumbers_24;
            this.nCommand32.Properties.Text = resources.GetString("resource.Text140");
            // 
            // nDockingToolbar3
            // 
            this.nDockingToolbar3.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand38,
            this.nCommand45,
            this.nCommand46,
            this.nCommand47,
            this.nCommand30,
            this.commandNetWriting,
            this.commandNetReading,
            this.nCommand48,
            this.readFromFbCommand,
            this.nCommand49,
            this.nCommand50,
            this.nCommand118});
            this.nDockingToolbar3.DefaultLocation = new System.Drawing.Point(0, 96);
            this.nDockingToolbar3.ImageSize = new System.Drawing.Size(24, 24);
            this.nDockingToolbar3.Name = "nDockingToolbar3";
            this.nDockingToolbar3.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaSilver;
            this.nDockingToolbar3.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.nDockingToolbar3.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(239)))), ((int)(((byte)(226)))));
            this.nDockingToolbar3.PrefferedRowIndex = 3;
            this.nDockingToolbar3.RowIndex = 3;
            resources.ApplyResources(this.nDockingToolbar3, "nDockingToolbar3");
            // 
            // nCommand38
            // 
            this.nCommand38.Context = this.menuCreateText;
            this.nCommand38.Enabled = false;
            this.nCommand38.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Comment_24;
            this.nCommand38.Properties.Text = resources.GetString("resource.Text141");
            this.nCommand38.Properties.TooltipText = resources.GetString("resource.TooltipText23");
            this.nCommand38.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateText);
            // 
            // nCommand45
            // 
            this.nCommand45.Context = this.menuCreateVariableOut;
            this.nCommand45.Enabled = false;
            this.nCommand45.Properties.BeginGroup = true;
            this.nCommand45.Properties.ImageIndex = 1;
            this.nCommand45.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesWriting_24;
            this.nCommand45.Properties.Text = resources.GetString("resource.Text142");
            this.nCommand45.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateVariableOut);
            // 
            // nCommand46
            // 
            this.nCommand46.Context = this.menuCreateVariableIn;
            this.nCommand46.Enabled = false;
            this.nCommand46.Properties.ImageIndex = 2;
            this.nCommand46.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesReading_24;
            this.nCommand46.Properties.Text = resources.GetString("resource.Text143");
            this.nCommand46.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateVariableIn);
            // 
            // nCommand47
            // 
            this.nCommand47.Context = this.menuCreateConstant;
            this.nCommand47.Enabled = false;
            this.nCommand47.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Constant_24;
            this.nCommand47.Properties.Text = resources.GetString("resource.Text144");
            this.nCommand47.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateConstant);
            // 
            // nCommand30
            // 
            this.nCommand30.Context = this.menuFeedback;
            this.nCommand30.Enabled = false;
            this.nCommand30.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Feadback_24;
            this.nCommand30.Properties.Text = resources.GetString("resource.Text145");
            this.nCommand30.Properties.TooltipText = resources.GetString("resource.TooltipText24");
            this.nCommand30.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateFeedBack);
            // 
            // commandNetWriting
            // 
            this.commandNetWriting.Context = this.menuCreateNetWriting;
            this.commandNetWriting.Enabled = false;
            this.commandNetWriting.Properties.BeginGroup = true;
            this.commandNetWriting.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesNetworkWriting_24;
            this.commandNetWriting.Properties.Text = resources.GetString("resource.Text146");
            this.commandNetWriting.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateNetWriting);
            // 
            // commandNetReading
            // 
            this.commandNetReading.Context = this.menuCreateNetReading;
            this.commandNetReading.Enabled = false;
            this.commandNetReading.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesNetworkReading_24;
            this.commandNetReading.Properties.Text = resources.GetString("resource.Text147");
            this.commandNetReading.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateNetReading);
            // 
            // nCommand48
            // 
            this.nCommand48.Context = this.menuCreateWriteToFB;
            this.nCommand48.Enabled = false;
            this.nCommand48.Properties.BeginGroup = true;
            this.nCommand48.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.WriteToFB_24;
            this.nCommand48.Properties.Text = resources.GetString("resource.Text148");
            this.nCommand48.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateWriteToFB);
            // 
            // readFromFbCommand
            // 
            this.readFromFbCommand.Context = this.menuReadFromFb;
            this.readFromFbCommand.Enabled = false;
            this.readFromFbCommand.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ReadFromFB_24;
            this.readFromFbCommand.Properties.Text = resources.GetString("resource.Text149");
            this.readFromFbCommand.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateReadFromFb);
            // 
            // nCommand49
            // 
            this.nCommand49.Context = this.menuToBit;
            this.nCommand49.Enabled = false;
            this.nCommand49.Properties.BeginGroup = true;
            this.nCommand49.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToBit_24;
            this.nCommand49.Properties.Text = resources.GetString("resource.Text150");
            this.nCommand49.Properties.TooltipText = resources.GetString("resource.TooltipText25");
            this.nCommand49.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateToBit);
            // 
            // nCommand50
            // 
            this.nCommand50.Context = this.menuToInt;
            this.nCommand50.Enabled = false;
            this.nCommand50.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToInt_24;
            this.nCommand50.Properties.Text = resources.GetString("resource.Text151");
            this.nCommand50.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateToInt);
            // 
            // nCommand118
            // 
            this.nCommand118.Context = this.menuToFloat;
            this.nCommand118.Enabled = false;
            this.nCommand118.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToFloat_24;
            this.nCommand118.Properties.Text = resources.GetString("resource.Text152");
            this.nCommand118.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnCreateToFloat);
            // 
            // toolbarSimulator
            // 
            this.toolbarSimulator.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand100,
            this.nCommand102,
            this.nCommand101,
            this.nCommand105,
            this.nCommand99,
            this.comboPeriod,
            this.nCommand103,
            this.comboCycleMs,
            this.comboCycleWith50MsStep,
            this.comboCycleEd});
            this.toolbarSimulator.DefaultLocation = new System.Drawing.Point(0, 131);
            this.toolbarSimulator.ImageSize = new System.Drawing.Size(24, 24);
            this.toolbarSimulator.Name = "toolbarSimulator";
            this.toolbarSimulator.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaSilver;
            this.toolbarSimulator.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.toolbarSimulator.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(239)))), ((int)(((byte)(226)))));
            this.toolbarSimulator.PrefferedRowIndex = 4;
            this.toolbarSimulator.RowIndex = 4;
            resources.ApplyResources(this.toolbarSimulator, "toolbarSimulator");
            // 
            // nCommand100
            // 
            this.nCommand100.Context = this.menuStartSimulator;
            this.nCommand100.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F6, System.Windows.Forms.Keys.None);
            this.nCommand100.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.SimulatorPlay_24;
            this.nCommand100.Properties.Text = resources.GetString("resource.Text153");
            this.nCommand100.Properties.TooltipText = resources.GetString("resource.TooltipText26");
            // 
            // nCommand102
            // 
            this.nCommand102.Context = this.menuStepSimulator;
            this.nCommand102.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F10, System.Windows.Forms.Keys.None);
            this.nCommand102.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Step_24;
            this.nCommand102.Properties.Text = resources.GetString("resource.Text154");
            // 
            // nCommand101
            // 
            this.nCommand101.Context = this.menuPauseSimulator;
            this.nCommand101.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.SimulatorPause_24;
            this.nCommand101.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F8, System.Windows.Forms.Keys.None);
            this.nCommand101.Properties.Text = resources.GetString("resource.Text155");
            this.nCommand101.Properties.TooltipText = resources.GetString("resource.TooltipText27");
            // 
            // nCommand105
            // 
            this.nCommand105.Context = this.menuStopSimulator;
            this.nCommand105.Properties.BeginGroup = true;
            this.nCommand105.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Stop_24;
            this.nCommand105.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.None);
            this.nCommand105.Properties.Text = resources.GetString("resource.Text156");
            this.nCommand105.Properties.TooltipText = resources.GetString("resource.TooltipText28");
            // 
            // nCommand99
            // 
            this.nCommand99.Properties.BeginGroup = true;
            this.nCommand99.Properties.MenuOptions.Alignment = Nevron.UI.WinForm.Controls.MenuAlignment.Left;
            this.nCommand99.Properties.Selectable = false;
            this.nCommand99.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Text;
            this.nCommand99.Properties.Text = resources.GetString("resource.Text157");
            this.nCommand99.Properties.TooltipHeading = false;
            this.nCommand99.Properties.TooltipImage = false;
            this.nCommand99.Properties.TooltipShortcut = false;
            // 
            // comboPeriod
            // 
            this.comboPeriod.ControlText = "";
            this.comboPeriod.Editable = true;
            this.comboPeriod.ListProperties.ColumnOnLeft = false;
            this.comboPeriod.PrefferedWidth = 64;
            this.comboPeriod.Properties.MenuOptions.ImageSpace = false;
            this.comboPeriod.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.comboPeriod.Properties.TooltipHeading = false;
            this.comboPeriod.Properties.TooltipImage = false;
            this.comboPeriod.Properties.TooltipShortcut = false;
            this.comboPeriod.Properties.TooltipText = resources.GetString("resource.TooltipText29");
            this.comboPeriod.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnClickPeriodCycle);
            // 
            // nCommand103
            // 
            this.nCommand103.Properties.Selectable = false;
            this.nCommand103.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Text;
            this.nCommand103.Properties.Text = resources.GetString("resource.Text158");
            this.nCommand103.Properties.TooltipHeading = false;
            this.nCommand103.Properties.TooltipImage = false;
            this.nCommand103.Properties.TooltipShortcut = false;
            // 
            // comboCycleMs
            // 
            this.comboCycleMs.ControlText = "";
            this.comboCycleMs.Editable = true;
            this.comboCycleMs.ListProperties.ColumnOnLeft = false;
            this.comboCycleMs.PrefferedWidth = 70;
            this.comboCycleMs.Properties.MenuOptions.ImageSpace = false;
            this.comboCycleMs.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.comboCycleMs.Properties.TooltipText = resources.GetString("resource.TooltipText30");
            this.comboCycleMs.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnClickCycleMs);
            // 
            // comboCycleWith50MsStep
            // 
            this.comboCycleWith50MsStep.ControlText = "";
            this.comboCycleWith50MsStep.Editable = false;
            this.comboCycleWith50MsStep.ListProperties.ColumnOnLeft = false;
            this.comboCycleWith50MsStep.PrefferedWidth = 70;
            this.comboCycleWith50MsStep.Properties.MenuOptions.ImageSpace = false;
            this.comboCycleWith50MsStep.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.comboCycleWith50MsStep.Properties.TooltipText = resources.GetString("resource.TooltipText30");
            this.comboCycleWith50MsStep.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnClickCycleMs);
            // 
            // comboCycleEd
            // 
            this.comboCycleEd.ControlText = "";
            this.comboCycleEd.ListProperties.ColumnOnLeft = false;
            this.comboCycleEd.PrefferedWidth = 58;
            this.comboCycleEd.Properties.MenuOptions.ImageSpace = false;
            this.comboCycleEd.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.OnHovering;
            this.comboCycleEd.Properties.TooltipHeading = false;
            this.comboCycleEd.Properties.TooltipImage = false;
            this.comboCycleEd.Properties.TooltipShortcut = false;
            this.comboCycleEd.Properties.TooltipText = resources.GetString("resource.TooltipText31");
            this.comboCycleEd.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnClickCycleEd);
            // 
            // toolbarClock
            // 
            this.toolbarClock.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand104});
            this.toolbarClock.DefaultLocation = new System.Drawing.Point(0, 166);
            this.toolbarClock.Name = "toolbarClock";
            this.toolbarClock.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaSilver;
            this.toolbarClock.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.toolbarClock.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(239)))), ((int)(((byte)(226)))));
            this.toolbarClock.PrefferedRowIndex = 5;
            this.toolbarClock.RowIndex = 5;
            resources.ApplyResources(this.toolbarClock, "toolbarClock");
            // 
            // nCommand104
            // 
            this.nCommand104.Properties.Selectable = false;
            this.nCommand104.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Text;
            this.nCommand104.Properties.Text = resources.GetString("resource.Text159");
            this.nCommand104.Properties.TooltipHeading = false;
            this.nCommand104.Properties.TooltipImage = false;
            this.nCommand104.Properties.TooltipShortcut = false;
            // 
            // panelLibrary
            // 
            this.panelLibrary.Controls.Add(this.panel1);
            this.panelLibrary.Controls.Add(this.nuiPanel1);
            this.panelLibrary.Controls.Add(this.progressBar1);
            this.panelLibrary.Key = "PanelLibrary";
            resources.ApplyResources(this.panelLibrary, "panelLibrary");
            this.panelLibrary.Name = "panelLibrary";
            this.panelLibrary.PrefferedState = Nevron.UI.WinForm.Docking.DockState.Docking;
            this.panelLibrary.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 229);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.libraryBrowser);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // libraryBrowser
            // 
            this.libraryBrowser.AllowDrop = true;
            this.libraryBrowser.ButtonsPreferredHeight = 128;
            this.libraryBrowser.CaptionItem.Style.TextRenderMode = Nevron.UI.TextRenderMode.GDI;
            this.libraryBrowser.ContextMenuGroup = null;
            this.libraryBrowser.DisplayOptionsCommand = false;
            resources.ApplyResources(this.libraryBrowser, "libraryBrowser");
            this.libraryBrowser.DrawBorder = false;
            this.libraryBrowser.IsCollapsible = false;
            this.libraryBrowser.Name = "libraryBrowser";
            this.libraryBrowser.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Metro;
            this.libraryBrowser.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.libraryBrowser.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.libraryBrowser.SelectedIndex = -1;
            this.libraryBrowser.ViewStyle = Nevron.Diagram.WinForm.LibraryViewStyle.LargeContent;
            // 
            // nuiPanel1
            // 
            this.nuiPanel1.Border.Style = Nevron.UI.BorderStyle3D.Single;
            this.nuiPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.nuiPanel1.Size = new System.Drawing.Size(0, 26);
            this.nuiPanel1.Controls.Add(this.nToolbar1);
            resources.ApplyResources(this.nuiPanel1, "nuiPanel1");
            this.nuiPanel1.FillInfo.Color = System.Drawing.Color.White;
            this.nuiPanel1.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.ColorFill;
            this.nuiPanel1.Name = "nuiPanel1";
            this.nuiPanel1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Metro;
            this.nuiPanel1.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.nuiPanel1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // nToolbar1
            // 
            this.nToolbar1.BackgroundType = Nevron.UI.WinForm.Controls.BackgroundType.Solid;
            this.nToolbar1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.commandView,
            this.commandSort,
            this.commandGroup,
            this.CommandRemoveLibraryMaster});
            this.nToolbar1.CommandSize = new System.Drawing.Size(25, 25);
            resources.ApplyResources(this.nToolbar1, "nToolbar1");
            this.nToolbar1.HasGripper = false;
            this.nToolbar1.Name = "nToolbar1";
            this.nToolbar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Metro;
            this.nToolbar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.nToolbar1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // commandView
            // 
            this.commandView.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.commandDetails,
            this.commandThumbnails,
            this.commandList});
            this.commandView.Properties.ImageInfo.DrawMode = Nevron.UI.WinForm.Controls.ImageDrawMode.Stretch;
            this.commandView.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryDetails_16;
            this.commandView.Properties.ImageList = this.imageLibraryView;
            this.commandView.Properties.MenuOptions.CommandSize = new System.Drawing.Size(28, 20);
            this.commandView.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.ImageAndText;
            // 
            // commandDetails
            // 
            this.commandDetails.Properties.ID = 0;
            this.commandDetails.Properties.ImageInfo.DrawMode = Nevron.UI.WinForm.Controls.ImageDrawMode.Stretch;
            this.commandDetails.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryDetails_16;
            this.commandDetails.Properties.ImageList = this.imageLibraryView;
            this.commandDetails.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
            this.commandDetails.Properties.Text = resources.GetString("resource.Text160");
            // 
            // imageLibraryView
            // 
            this.imageLibraryView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageLibraryView.ImageStream")));
            this.imageLibraryView.TransparentColor = System.Drawing.Color.Transparent;
            this.imageLibraryView.Images.SetKeyName(0, "tmp.png");
            this.imageLibraryView.Images.SetKeyName(1, "tmp2.png");
            this.imageLibraryView.Images.SetKeyName(2, "tmp1.png");
            this.imageLibraryView.Images.SetKeyName(3, "OUTLLIBR 054.gif");
            // 
            // commandThumbnails
            // 
            this.commandThumbnails.Properties.ID = 1;
            this.commandThumbnails.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryTile_16;
            this.commandThumbnails.Properties.ImageList = this.imageLibraryView;
            this.commandThumbnails.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
            this.commandThumbnails.Properties.Text = resources.GetString("resource.Text161");
            // 
            // commandList
            // 
            this.commandList.Properties.ID = 2;
            this.commandList.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryList_16;
            this.commandList.Properties.ImageList = this.imageLibraryView;
            this.commandList.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
            this.commandList.Properties.Text = resources.GetString("resource.Text162");
            // 
            // commandSort
            // 
            this.commandSort.Checked = true;
            this.commandSort.Properties.BeginGroup = true;
            this.commandSort.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.SortDescending_16;
            this.commandSort.Properties.TooltipText = resources.GetString("resource.TooltipText32");
            this.commandSort.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnSortingLibrary);
            // 
            // commandGroup
            // 
            this.commandGroup.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Folders_16;
            this.commandGroup.Properties.TooltipText = resources.GetString("resource.TooltipText33");
            this.commandGroup.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnGroupLibrary);
            // 
            // CommandRemoveLibraryMaster
            // 
            this.CommandRemoveLibraryMaster.Properties.BeginGroup = true;
            this.CommandRemoveLibraryMaster.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Delete_16;
            this.CommandRemoveLibraryMaster.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Image;
            this.CommandRemoveLibraryMaster.Properties.Text = resources.GetString("resource.Text163");
            this.CommandRemoveLibraryMaster.Properties.TooltipText = resources.GetString("resource.TooltipText34");
            this.CommandRemoveLibraryMaster.Properties.Visible = false;
            this.CommandRemoveLibraryMaster.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnDeleteFromLibrary);
            // 
            // progressBar1
            // 
            this.progressBar1.Border.Style = Nevron.UI.BorderStyle3D.Single;
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Metro;
            this.progressBar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.progressBar1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.progressBar1.Properties.Value = 50;
            // 
            // nCommand5
            // 
            this.nCommand5.Context = this.menuNew;
            this.nCommand5.Properties.ID = 0;
            this.nCommand5.Properties.ImageIndex = 0;
            this.nCommand5.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
            this.nCommand5.Properties.Text = resources.GetString("resource.Text164");
            this.nCommand5.Properties.TooltipText = resources.GetString("resource.TooltipText35");
            // 
            // panelProperty
            // 
            this.panelProperty.Controls.Add(this.propertyGrid);
            this.panelProperty.Key = "PanelProperty";
            resources.ApplyResources(this.panelProperty, "panelProperty");
            this.panelProperty.Name = "panelProperty";
            this.panelProperty.PrefferedState = Nevron.UI.WinForm.Docking.DockState.Docking;
            this.panelProperty.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 214);
            // 
            // propertyGrid
            // 
            this.propertyGrid.CategoryIcon = ProgramRelayFBD.Properties.Resources.PropertyGridCategory_16;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.propertyGrid.HelpForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.propertyGrid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PagesIcon = ProgramRelayFBD.Properties.Resources.PropertyGridProperty_16;
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.SortIcon = ProgramRelayFBD.Properties.Resources.PropertyGridAlphabetical_16;
            this.propertyGrid.ViewBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.propertyGrid.ViewForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
            this.propertyGrid.PropertySortChanged += new System.EventHandler(this.OnPropertySortChanged);
            // 
            // nCommand13
            // 
            this.nCommand13.Checked = true;
            this.nCommand13.Context = this.menuShowPanelLibrary;
            this.nCommand13.Properties.Text = resources.GetString("resource.Text165");
            // 
            // nTooltip1
            // 
            this.nTooltip1.Content.AutoSizeMask = ((Nevron.UI.AutoSizeMask)(3));
            this.nTooltip1.Content.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.nTooltip1.Content.Padding = new Nevron.UI.NPadding(3, 0, 3, 3);
            this.nTooltip1.Content.Style.FontInfo = new Nevron.UI.NThemeFontInfo("Segoe UI", 8.25F, Nevron.GraphicsCore.FontStyleEx.Regular);
            this.nTooltip1.Content.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.nTooltip1.Content.TreatAsOneEntity = false;
            this.nTooltip1.HasRounding = true;
            this.nTooltip1.Heading.AutoSizeMask = ((Nevron.UI.AutoSizeMask)(3));
            this.nTooltip1.Heading.Image = global::ProgramRelayFBD.Properties.Resources.Information_16;
            this.nTooltip1.Heading.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.nTooltip1.Heading.Padding = new Nevron.UI.NPadding(3, 3, 6, 3);
            this.nTooltip1.Heading.Style.FontInfo = new Nevron.UI.NThemeFontInfo("Segoe UI", 8.25F, Nevron.GraphicsCore.FontStyleEx.Regular);
            this.nTooltip1.Heading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.nTooltip1.Heading.TreatAsOneEntity = false;
            this.nTooltip1.HideDelay = 100;
            this.nTooltip1.ShowDelay = 700;
            // 
            // nuiManagerController1
            // 
            this.nuiManagerController1.MenuOptions.DefaultFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.nuiManagerController1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Metro;
            this.nuiManagerController1.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.nuiManagerController1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.nuiManagerController1.PredefinedFrame = Nevron.UI.WinForm.Controls.PredefinedFrame.VisibleBorderAndCaption;
            this.nuiManagerController1.TopLevelControl = this;
            // 
            // nCommand37
            // 
            this.nCommand37.Context = this.menuSaveMacro;
            this.nCommand37.Properties.Text = resources.GetString("resource.Text166");
            // 
            // nCommand41
            // 
            this.nCommand41.Context = this.menuNewMacro;
            this.nCommand41.Enabled = false;
            this.nCommand41.Properties.Text = resources.GetString("resource.Text167");
            this.nCommand41.Properties.TooltipText = resources.GetString("resource.TooltipText36");
            // 
            // nCommand23
            // 
            this.nCommand23.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand33,
            this.nCommand34,
            this.nCommand35,
            this.nCommand39,
            this.nCommand40,
            this.nCommand51,
            this.nCommand52,
            this.nCommand53,
            this.nCommand54,
            this.nCommand55,
            this.nCommand56,
            this.nCommand57,
            this.nCommand58,
            this.nCommand59});
            this.nCommand23.Context = this.menuScheme;
            this.nCommand23.Properties.Text = resources.GetString("resource.Text182");
            // 
            // nCommand33
            // 
            this.nCommand33.Context = this.menuArctic;
            this.nCommand33.Properties.Text = resources.GetString("resource.Text168");
            // 
            // nCommand34
            // 
            this.nCommand34.Context = this.menuCorporate;
            this.nCommand34.Properties.Text = resources.GetString("resource.Text169");
            // 
            // nCommand35
            // 
            this.nCommand35.Context = this.menuDesert;
            this.nCommand35.Properties.Text = resources.GetString("resource.Text170");
            // 
            // nCommand39
            // 
            this.nCommand39.Context = this.menuGold;
            this.nCommand39.Properties.Text = resources.GetString("resource.Text171");
            // 
            // nCommand40
            // 
            this.nCommand40.Context = this.menuGrayScale;
            this.nCommand40.Properties.Text = resources.GetString("resource.Text172");
            // 
            // nCommand51
            // 
            this.nCommand51.Context = this.menuLunaBlue;
            this.nCommand51.Properties.Text = resources.GetString("resource.Text173");
            // 
            // nCommand52
            // 
            this.nCommand52.Context = this.menuLunaOlive;
            this.nCommand52.Properties.Text = resources.GetString("resource.Text174");
            // 
            // nCommand53
            // 
            this.nCommand53.Context = this.menuLunaSilver;
            this.nCommand53.Properties.Text = resources.GetString("resource.Text175");
            // 
            // nCommand54
            // 
            this.nCommand54.Context = this.menuOcean;
            this.nCommand54.Properties.Text = resources.GetString("resource.Text176");
            // 
            // nCommand55
            // 
            this.nCommand55.Context = this.menuOffice2007Aqua;
            this.nCommand55.Properties.Text = resources.GetString("resource.Text177");
            // 
            // nCommand56
            // 
            this.nCommand56.Context = this.menuStandard;
            this.nCommand56.Properties.Text = resources.GetString("resource.Text178");
            // 
            // nCommand57
            // 
            this.nCommand57.Context = this.menuSunset;
            this.nCommand57.Properties.Text = resources.GetString("resource.Text179");
            // 
            // nCommand58
            // 
            this.nCommand58.Context = this.menuVistaPlus;
            this.nCommand58.Properties.Text = resources.GetString("resource.Text180");
            // 
            // nCommand59
            // 
            this.nCommand59.Context = this.menuWood;
            this.nCommand59.Properties.Text = resources.GetString("resource.Text181");
            // 
            // nCommand60
            // 
            this.nCommand60.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.nCommand61,
            this.nCommand62,
            this.nCommand63,
            this.nCommand64,
            this.nCommand65,
            this.nCommand66,
            this.nCommand67,
            this.nCommand68,
            this.nCommand69,
            this.nCommand70,
            this.nCommand71,
            this.nCommand72,
            this.nCommand73,
            this.nCommand74});
            this.nCommand60.Context = this.menuScheme;
            this.nCommand60.Properties.Text = resources.GetString("resource.Text197");
            // 
            // nCommand61
            // 
            this.nCommand61.Context = this.menuArctic;
            this.nCommand61.Properties.Text = resources.GetString("resource.Text183");
            // 
            // nCommand62
            // 
            this.nCommand62.Context = this.menuCorporate;
            this.nCommand62.Properties.Text = resources.GetString("resource.Text184");
            // 
            // nCommand63
            // 
            this.nCommand63.Context = this.menuDesert;
            this.nCommand63.Properties.Text = resources.GetString("resource.Text185");
            // 
            // nCommand64
            // 
            this.nCommand64.Context = this.menuGold;
            this.nCommand64.Properties.Text = resources.GetString("resource.Text186");
            // 
            // nCommand65
            // 
            this.nCommand65.Context = this.menuGrayScale;
            this.nCommand65.Properties.Text = resources.GetString("resource.Text187");
            // 
            // nCommand66
            // 
            this.nCommand66.Context = this.menuLunaBlue;
            this.nCommand66.Properties.Text = resources.GetString("resource.Text188");
            // 
            // nCommand67
            // 
            this.nCommand67.Context = this.menuLunaOlive;
            this.nCommand67.Properties.Text = resources.GetString("resource.Text189");
            // 
            // nCommand68
            // 
            this.nCommand68.Context = this.menuLunaSilver;
            this.nCommand68.Properties.Text = resources.GetString("resource.Text190");
            // 
            // nCommand69
            // 
            this.nCommand69.Context = this.menuOcean;
            this.nCommand69.Properties.Text = resources.GetString("resource.Text191");
            // 
            // nCommand70
            // 
            this.nCommand70.Context = this.menuOffice2007Aqua;
            this.nCommand70.Properties.Text = resources.GetString("resource.Text192");
            // 
            // nCommand71
            // 
            this.nCommand71.Context = this.menuStandard;
            this.nCommand71.Properties.Text = resources.GetString("resource.Text193");
            // 
            // nCommand72
            // 
            this.nCommand72.Context = this.menuSunset;
            this.nCommand72.Properties.Text = resources.GetString("resource.Text194");
            // 
            // nCommand73
            // 
            this.nCommand73.Context = this.menuVistaPlus;
            this.nCommand73.Properties.Text = resources.GetString("resource.Text195");
            // 
            // nCommand74
            // 
            this.nCommand74.Context = this.menuWood;
            this.nCommand74.Properties.Text = resources.GetString("resource.Text196");
            // 
            // nCommand91
            // 
            this.nCommand91.Context = this.menuUndo;
            this.nCommand91.Enabled = false;
            this.nCommand91.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
            this.nCommand91.Properties.Text = resources.GetString("resource.Text198");
            // 
            // nCommand92
            // 
            this.nCommand92.Context = this.menuRedo;
            this.nCommand92.Enabled = false;
            this.nCommand92.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
            this.nCommand92.Properties.Text = resources.GetString("resource.Text199");
            // 
            // nCommand94
            // 
            this.nCommand94.Context = this.menuRedo;
            this.nCommand94.Enabled = false;
            this.nCommand94.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
            this.nCommand94.Properties.Text = resources.GetString("resource.Text200");
            // 
            // nCommand113
            // 
            this.nCommand113.Context = this.menuPrint;
            this.nCommand113.Enabled = false;
            this.nCommand113.Properties.Text = resources.GetString("resource.Text201");
            // 
            // nCommand114
            // 
            this.nCommand114.Context = this.menuPrint;
            this.nCommand114.Enabled = false;
            this.nCommand114.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
            this.nCommand114.Properties.Text = resources.GetString("resource.Text202");
            // 
            // nCommand120
            // 
            this.nCommand120.Context = this.menuWriteFirmware;
            this.nCommand120.Properties.Text = resources.GetString("resource.Text203");
            // 
            // nCommand121
            // 
            this.nCommand121.Context = this.menuWriteFirmware;
            this.nCommand121.Properties.Text = resources.GetString("resource.Text204");
            // 
            // nCommand124
            // 
            this.nCommand124.Properties.Text = resources.GetString("resource.Text205");
            // 
            // nCommand27
            // 
            this.nCommand27.Context = this.menuSelectStatusPanels;
            this.nCommand27.Properties.Text = resources.GetString("resource.Text206");
            // 
            // nCommand28
            // 
            this.nCommand28.Context = this.menuCalibration;
            this.nCommand28.Properties.Text = resources.GetString("resource.Text207");
            // 
            // nCommand126
            // 
            this.nCommand126.Context = this.menuExportElements;
            this.nCommand126.Properties.Text = resources.GetString("resource.Text208");
            //
            // statusPanelPort
            //
            resources.ApplyResources(this.statusPanelPort, "statusPanelPort");
            this.statusPanelPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusPanelPort.AutoSize = true;
            this.statusPanelPort.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.statusPanelPort.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.statusPanelPort.Margin = new System.Windows.Forms.Padding(0);
            this.statusPanelPort.Selectable = false;
            // 
            // statusNameDevice
            //
            resources.ApplyResources(this.statusNameDevice, "statusNameDevice");
            this.statusNameDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusNameDevice.AutoSize = true;
            this.statusNameDevice.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.statusNameDevice.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.statusNameDevice.Margin = new System.Windows.Forms.Padding(0);
            this.statusNameDevice.Selectable = false;
            //
            // stripTableLayoutPanel
            //
            resources.ApplyResources(this.stripTableLayoutPanel, "stripTableLayoutPanel");
            this.stripTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.stripTableLayoutPanel.AutoSize = false;
            this.stripTableLayoutPanel.Size = new System.Drawing.Size(10, 20);
            this.stripTableLayoutPanel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.stripTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.stripTableLayoutPanel.Name = "stripTableLayoutPanel";
            this.stripTableLayoutPanel.RowCount = 1;
            this.stripTableLayoutPanel.ColumnCount = 17;
            this.stripTableLayoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
            this.stripTableLayoutPanel.Controls.Add(this.statusNameDevice, 13, 0);
            this.stripTableLayoutPanel.Controls.Add(this.statusPanelPort, 14, 0);
            //
            // statusStrip
            //
            this.statusStrip.AutoSize = false;
            this.statusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip.Size = new System.Drawing.Size(15, 20);
            this.statusStrip.Margin = new System.Windows.Forms.Padding(0);
			this.statusStrip.BackColor = System.Drawing.Color.Transparent;
            // 
            // nCommand14
            // 
            this.nCommand14.Checked = true;
            this.nCommand14.Context = this.menuShowPanelLibrary;
            this.nCommand14.Properties.Text = resources.GetString("resource.Text209");
            this.nCommand14.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnShowPanelLibrary);
            this.nCommand14.QueryUIState += new Nevron.UI.WinForm.Controls.QueryCommandUIStateEventHandler(this.OnStatePanelLibrary);
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.stripTableLayoutPanel);
            this.HelpButton = true;
            this.Name = "Form1";
            this.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaSilver;
            this.Palette.BlendStyle = Nevron.UI.BlendStyle.Glossy2;
            this.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(239)))), ((int)(((byte)(226)))));
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            this.Load += new System.EventHandler(this.OnLoadForm);
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nCommandBarsManager1)).EndInit();
            this.panelLibrary.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.libraryBrowser)).EndInit();
            this.nuiPanel1.ResumeLayout(false);
            this.nuiPanel1.PerformLayout();
            this.panelProperty.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nuiManagerController1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
