namespace ProgramRelayFBD.Properties {
    public partial class Resources {

        public static string ReformatProject_AppTitle {
            get {
                return ResourceManager.GetString("ReformatProject_AppTitle", resourceCulture);
            }
        }
        
        public static string ReformatProject_Progress {
            get {
                return ResourceManager.GetString("ReformatProject_Progress", resourceCulture);
            }
        }
        
        public static string ReformatProject_ProjectHsonConverterNotFound {
            get {
                return ResourceManager.GetString("ReformatProject_ProjectHsonConverterNotFound", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RefreshUsages_16 {
            get {
                object obj = ResourceManager.GetObject("RefreshUsages_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RefreshUsagesPanel {
            get {
                return ResourceManager.GetString("RefreshUsagesPanel", resourceCulture);
            }
        }
        
        public static string RefsCollectorTitle {
            get {
                return ResourceManager.GetString("RefsCollectorTitle", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveElementFromLibrary {
            get {
                return ResourceManager.GetString("RemoveElementFromLibrary", resourceCulture);
            }
        }
        
        public static string RemoveElementString {
            get {
                return ResourceManager.GetString("RemoveElementString", resourceCulture);
            }
        }
        
        public static string RemoveInterface {
            get {
                return ResourceManager.GetString("RemoveInterface", resourceCulture);
            }
        }
        
        public static string RemoveModule {
            get {
                return ResourceManager.GetString("RemoveModule", resourceCulture);
            }
        }
        
        public static string RemoveVariablesReferencesText {
            get {
                return ResourceManager.GetString("RemoveVariablesReferencesText", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Replace_16 {
            get {
                object obj = ResourceManager.GetObject("Replace_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReplaceDeviceModule {
            get {
                return ResourceManager.GetString("ReplaceDeviceModule", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ReplaceImage_32 {
            get {
                object obj = ResourceManager.GetObject("ReplaceImage_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReplaceMacro {
            get {
                return ResourceManager.GetString("ReplaceMacro", resourceCulture);
            }
        }
        
        public static string ReplaceMacroError {
            get {
                return ResourceManager.GetString("ReplaceMacroError", resourceCulture);
            }
        }
        
        public static string ResetPanelLayot {
            get {
                return ResourceManager.GetString("ResetPanelLayot", resourceCulture);
            }
        }
        
        public static string RestartAppOnSettingsChangesTemplate {
            get {
                return ResourceManager.GetString("RestartAppOnSettingsChangesTemplate", resourceCulture);
            }
        }
        
        public static string RestartTitleTemplate {
            get {
                return ResourceManager.GetString("RestartTitleTemplate", resourceCulture);
            }
        }
        
        public static string RestoreLinks {
            get {
                return ResourceManager.GetString("RestoreLinks", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RetainRead_16 {
            get {
                object obj = ResourceManager.GetObject("RetainRead_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap RetainRead_24 {
            get {
                object obj = ResourceManager.GetObject("RetainRead_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RetryButton {
            get {
                return ResourceManager.GetString("RetryButton", resourceCulture);
            }
        }
        
        public static string RootCatalogsMoreThanOne {
            get {
                return ResourceManager.GetString("RootCatalogsMoreThanOne", resourceCulture);
            }
        }
        
        public static string Rus {
            get {
                return ResourceManager.GetString("Rus", resourceCulture);
            }
        }
        
        public static string RussianString {
            get {
                return ResourceManager.GetString("RussianString", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Save_16 {
            get {
                object obj = ResourceManager.GetObject("Save_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Save_24 {
            get {
                object obj = ResourceManager.GetObject("Save_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SaveAs_16 {
            get {
                object obj = ResourceManager.GetObject("SaveAs_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SaveMacroAsMenuItem {
            get {
                return ResourceManager.GetString("SaveMacroAsMenuItem", resourceCulture);
            }
        }
        
        public static string SaveNetworkVariablesToCsv {
            get {
                return ResourceManager.GetString("SaveNetworkVariablesToCsv", resourceCulture);
            }
        }
        
        public static string SaveStandartVariablesToCsv {
            get {
                return ResourceManager.GetString("SaveStandartVariablesToCsv", resourceCulture);
            }
        }
        
        public static string SaveToProjectDirectory {
            get {
                return ResourceManager.GetString("SaveToProjectDirectory", resourceCulture);
            }
        }
        
        public static string SaveToProjectDirectoryTooltipText {
            get {
                return ResourceManager.GetString("SaveToProjectDirectoryTooltipText", resourceCulture);
            }
        }
        
        public static string SavingMacro {
            get {
                return ResourceManager.GetString("SavingMacro", resourceCulture);
            }
        }
        
        public static string ScrollingToModifiedElementFailed {
            get {
                return ResourceManager.GetString("ScrollingToModifiedElementFailed", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchingDevices {
            get {
                return ResourceManager.GetString("SearchingDevices", resourceCulture);
            }
        }
        
        public static string SearchUpdates {
            get {
                return ResourceManager.GetString("SearchUpdates", resourceCulture);
            }
        }
        
        public static string SecondPartCalibration {
            get {
                return ResourceManager.GetString("SecondPartCalibration", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap SelectDevice_CrossSymbol {
            get {
                object obj = ResourceManager.GetObject("SelectDevice_CrossSymbol", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SelectDeviceFirmware_Device {
            get {
                return ResourceManager.GetString("SelectDeviceFirmware_Device", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_CancelButtonText {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_CancelButtonText", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_CharacteristicsText {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_CharacteristicsText", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_ClearSearchImage {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_ClearSearchImage", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_CreateButtonText {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_CreateButtonText", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_DeviceNotFoundDescription {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_DeviceNotFoundDescription", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_DeviceNotFoundText {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_DeviceNotFoundText", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_ModificationsText {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_ModificationsText", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_SearchPlaceholder {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_SearchPlaceholder", resourceCulture);
            }
        }
        
        public static string SelectDeviceWindow_Title {
            get {
                return ResourceManager.GetString("SelectDeviceWindow_Title", resourceCulture);
            }
        }
        
        public static string SelectModuleFirmware_Device {
            get {
                return ResourceManager.GetString("SelectModuleFirmware_Device", resourceCulture);
            }
        }
        
        public static string SelectVariableToShowReferences {
            get {
                return ResourceManager.GetString("SelectVariableToShowReferences", resourceCulture);
            }
        }
        
        public static string SelfDeviceHasNotBeenCreatedYet {
            get {
                return ResourceManager.GetString("SelfDeviceHasNotBeenCreatedYet", resourceCulture);
            }
        }
        
        public static string SendingDataToClipboard {
            get {
                return ResourceManager.GetString("SendingDataToClipboard", resourceCulture);
            }
        }
        
        public static string SensorResistance0to400 {
            get {
                return ResourceManager.GetString("SensorResistance0to400", resourceCulture);
            }
        }
        
        public static string SerialPort {
            get {
                return ResourceManager.GetString("SerialPort", resourceCulture);
            }
        }
        
        public static string SerialPortIsBusy {
            get {
                return ResourceManager.GetString("SerialPortIsBusy", resourceCulture);
            }
        }
        
        public static string SerialPortNotFound {
            get {
                return ResourceManager.GetString("SerialPortNotFound", resourceCulture);
            }
        }
        
        public static string ServiceVariable {
            get {
                return ResourceManager.GetString("ServiceVariable", resourceCulture);
            }
        }
        
        public static string ServiceVariableToRemoveWarning {
            get {
                return ResourceManager.GetString("ServiceVariableToRemoveWarning", resourceCulture);
            }
        }
        
        public static string SetJumper {
            get {
                return ResourceManager.GetString("SetJumper", resourceCulture);
            }
        }
        
        public static string SettingArray {
            get {
                return ResourceManager.GetString("SettingArray", resourceCulture);
            }
        }
        
        public static string SettingParameter {
            get {
                return ResourceManager.GetString("SettingParameter", resourceCulture);
            }
        }
        
        public static string SetupAborted {
            get {
                return ResourceManager.GetString("SetupAborted", resourceCulture);
            }
        }
        
        public static string ShouldAddInterfaceBeforeVariable {
            get {
                return ResourceManager.GetString("ShouldAddInterfaceBeforeVariable", resourceCulture);
            }
        }
        
        public static string ShouldAddNetworkVariablesManually {
            get {
                return ResourceManager.GetString("ShouldAddNetworkVariablesManually", resourceCulture);
            }
        }
        
        public static string ShouldChangeSlotNumberBeforeSlotSwap {
            get {
                return ResourceManager.GetString("ShouldChangeSlotNumberBeforeSlotSwap", resourceCulture);
            }
        }
        
        public static string ShouldCreateConnectedBlock {
            get {
                return ResourceManager.GetString("ShouldCreateConnectedBlock", resourceCulture);
            }
        }
        
        public static string ShouldDisableSimulatorBeforeCloseTab {
            get {
                return ResourceManager.GetString("ShouldDisableSimulatorBeforeCloseTab", resourceCulture);
            }
        }
        
        public static string ShouldDoBeforeResetPanelsLayot {
            get {
                return ResourceManager.GetString("ShouldDoBeforeResetPanelsLayot", resourceCulture);
            }
        }
        
        public static string ShouldFixCriticalErrors {
            get {
                return ResourceManager.GetString("ShouldFixCriticalErrors", resourceCulture);
            }
        }
        
        public static string ShouldFixPageWithWrongData {
            get {
                return ResourceManager.GetString("ShouldFixPageWithWrongData", resourceCulture);
            }
        }
        
        public static string ShouldReplaceModifiedMacro {
            get {
                return ResourceManager.GetString("ShouldReplaceModifiedMacro", resourceCulture);
            }
        }
        
        public static string ShouldRunCompile {
            get {
                return ResourceManager.GetString("ShouldRunCompile", resourceCulture);
            }
        }
        
        public static string ShouldSaveDocuments {
            get {
                return ResourceManager.GetString("ShouldSaveDocuments", resourceCulture);
            }
        }
        
        public static string ShouldSelectKeyFile {
            get {
                return ResourceManager.GetString("ShouldSelectKeyFile", resourceCulture);
            }
        }
        
        public static string ShouldSetDelayLine {
            get {
                return ResourceManager.GetString("ShouldSetDelayLine", resourceCulture);
            }
        }
        
        public static string ShouldSetDelayLineToMacro {
            get {
                return ResourceManager.GetString("ShouldSetDelayLineToMacro", resourceCulture);
            }
        }
        
        public static string ShowAllComponents {
            get {
                return ResourceManager.GetString("ShowAllComponents", resourceCulture);
            }
        }
        
        public static string ShowOperationStatus {
            get {
                return ResourceManager.GetString("ShowOperationStatus", resourceCulture);
            }
        }
        
        public static string ShowPortSettings {
            get {
                return ResourceManager.GetString("ShowPortSettings", resourceCulture);
            }
        }
        
        public static string ShowReferences {
            get {
                return ResourceManager.GetString("ShowReferences", resourceCulture);
            }
        }
        
        public static string ShowVariableRefs {
            get {
                return ResourceManager.GetString("ShowVariableRefs", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Simulation_16 {
            get {
                object obj = ResourceManager.GetObject("Simulation_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Simulation_24 {
            get {
                object obj = ResourceManager.GetObject("Simulation_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPause_16 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPause_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPause_24 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPause_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPlay_16 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPlay_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPlay_24 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPlay_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SimulatorTitle {
            get {
                return ResourceManager.GetString("SimulatorTitle", resourceCulture);
            }
        }
        
        public static string SkinWasNotLoaded {
            get {
                return ResourceManager.GetString("SkinWasNotLoaded", resourceCulture);
            }
        }
        
        public static string Slave {
            get {
                return ResourceManager.GetString("Slave", resourceCulture);
            }
        }
        
        public static string Slot {
            get {
                return ResourceManager.GetString("Slot", resourceCulture);
            }
        }
        
        public static string SlotCountOverflow {
            get {
                return ResourceManager.GetString("SlotCountOverflow", resourceCulture);
            }
        }
        
        public static string SlotNumber {
            get {
                return ResourceManager.GetString("SlotNumber", resourceCulture);
            }
        }
        
        public static string SlotNumberIsOccupied {
            get {
                return ResourceManager.GetString("SlotNumberIsOccupied", resourceCulture);
            }
        }
        
        public static string SlotWithNumber {
            get {
                return ResourceManager.GetString("SlotWithNumber", resourceCulture);
            }
        }
        
        public static string SoftUpdate {
            get {
                return ResourceManager.GetString("SoftUpdate", resourceCulture);
            }
        }
        
        public static string SomeWriteToFbWriteToOneVariable {
            get {
                return ResourceManager.GetString("SomeWriteToFbWriteToOneVariable", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap SortDescending_16 {
            get {
                object obj = ResourceManager.GetObject("SortDescending_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SortDescending_24 {
            get {
                object obj = ResourceManager.GetObject("SortDescending_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Spa {
            get {
                return ResourceManager.GetString("Spa", resourceCulture);
            }
        }
        
        public static string SpanishString {
            get {
                return ResourceManager.GetString("SpanishString", resourceCulture);
            }
        }
        
        public static string ST_FbInvocationNestingExceededAllowedValues {
            get {
                return ResourceManager.GetString("ST_FbInvocationNestingExceededAllowedValues", resourceCulture);
            }
        }
        
        public static string ST_FunctionBlockEditor {
            get {
                return ResourceManager.GetString("ST_FunctionBlockEditor", resourceCulture);
            }
        }
        
        public static string ST_FunctionBlockLogName {
            get {
                return ResourceManager.GetString("ST_FunctionBlockLogName", resourceCulture);
            }
        }
        
        public static string ST_FunctionBlockWasModifed {
            get {
                return ResourceManager.GetString("ST_FunctionBlockWasModifed", resourceCulture);
            }
        }
        
        public static string ST_FunctionBlockWithError {
            get {
                return ResourceManager.GetString("ST_FunctionBlockWithError", resourceCulture);
            }
        }
        
        public static string ST_FunctionEditor {
            get {
                return ResourceManager.GetString("ST_FunctionEditor", resourceCulture);
            }
        }
        
        public static string ST_FunctionLogName {
            get {
                return ResourceManager.GetString("ST_FunctionLogName", resourceCulture);
            }
        }
        
        public static string ST_FunctionWasModifed {
            get {
                return ResourceManager.GetString("ST_FunctionWasModifed", resourceCulture);
            }
        }
        
        public static string ST_FunctionWithError {
            get {
                return ResourceManager.GetString("ST_FunctionWithError", resourceCulture);
            }
        }
        
        public static string ST_RemoveCompilerErrorsBeforeWriting {
            get {
                return ResourceManager.GetString("ST_RemoveCompilerErrorsBeforeWriting", resourceCulture);
            }
        }
        
        public static string StateOnPeriod {
            get {
                return ResourceManager.GetString("StateOnPeriod", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap StatusAttention_16 {
            get {
                object obj = ResourceManager.GetObject("StatusAttention_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap StatusOFF_16 {
            get {
                object obj = ResourceManager.GetObject("StatusOFF_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap StatusOK_16 {
            get {
                object obj = ResourceManager.GetObject("StatusOK_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap StatusON_16 {
            get {
                object obj = ResourceManager.GetObject("StatusON_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string StatusPanelTypeNotSupported {
            get {
                return ResourceManager.GetString("StatusPanelTypeNotSupported", resourceCulture);
            }
        }
        
        public static string StComponentFileMissing {
            get {
                return ResourceManager.GetString("StComponentFileMissing", resourceCulture);
            }
        }
        
        public static string StComponentLoadedToProject {
            get {
                return ResourceManager.GetString("StComponentLoadedToProject", resourceCulture);
            }
        }
        
        public static string StComponentLoadFail {
            get {
                return ResourceManager.GetString("StComponentLoadFail", resourceCulture);
            }
        }
        
        public static string StComponentNotSupported {
            get {
                return ResourceManager.GetString("StComponentNotSupported", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Step_16 {
            get {
                object obj = ResourceManager.GetObject("Step_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Step_24 {
            get {
                object obj = ResourceManager.GetObject("Step_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string StFunctionBlockConfigError {
            get {
                return ResourceManager.GetString("StFunctionBlockConfigError", resourceCulture);
            }
        }
        
        public static string StFunctionBlockElementNotExist {
            get {
                return ResourceManager.GetString("StFunctionBlockElementNotExist", resourceCulture);
            }
        }
        
        public static string StFunctionBlockHasReferences {
            get {
                return ResourceManager.GetString("StFunctionBlockHasReferences", resourceCulture);
            }
        }
        
        public static string StFunctionBlocks {
            get {
                return ResourceManager.GetString("StFunctionBlocks", resourceCulture);
            }
        }
        
        public static string StFunctionBlockUsages {
            get {
                return ResourceManager.GetString("StFunctionBlockUsages", resourceCulture);
            }
        }
        
        public static string StFunctionConfigError {
            get {
                return ResourceManager.GetString("StFunctionConfigError", resourceCulture);
            }
        }
        
        public static string StFunctionElementNotExist {
            get {
                return ResourceManager.GetString("StFunctionElementNotExist", resourceCulture);
            }
        }
        
        public static string StFunctionHasReferences {
            get {
                return ResourceManager.GetString("StFunctionHasReferences", resourceCulture);
            }
        }
        
        public static string StFunctions {
            get {
                return ResourceManager.GetString("StFunctions", resourceCulture);
            }
        }
        
        public static string StFunctionUsages {
            get {
                return ResourceManager.GetString("StFunctionUsages", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Stop_16 {
            get {
                object obj = ResourceManager.GetObject("Stop_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Stop_24 {
            get {
                object obj = ResourceManager.GetObject("Stop_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string StoreModelNotSupported {
            get {
                return ResourceManager.GetString("StoreModelNotSupported", resourceCulture);
            }
        }
        
        public static string StoreProjectCommandWithWrongArguments {
            get {
                return ResourceManager.GetString("StoreProjectCommandWithWrongArguments", resourceCulture);
            }
        }
        
        public static string StoreToVariableBlock {
            get {
                return ResourceManager.GetString("StoreToVariableBlock", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string String10 {
            get {
                return ResourceManager.GetString("String10", resourceCulture);
            }
        }
        
        public static string String100 {
            get {
                return ResourceManager.GetString("String100", resourceCulture);
            }
        }
        
        public static string String101 {
            get {
                return ResourceManager.GetString("String101", resourceCulture);
            }
        }
        
        public static string String102 {
            get {
                return ResourceManager.GetString("String102", resourceCulture);
            }
        }
        
        public static string String103 {
            get {
                return ResourceManager.GetString("String103", resourceCulture);
            }
        }
        
        public static string String104 {
            get {
                return ResourceManager.GetString("String104", resourceCulture);
            }
        }
        
        public static string String105 {
            get {
                return ResourceManager.GetString("String105", resourceCulture);
            }
        }
        
        public static string String106 {
            get {
                return ResourceManager.GetString("String106", resourceCulture);
            }
        }
        
        public static string String107 {
            get {
                return ResourceManager.GetString("String107", resourceCulture);
            }
        }
        
        public static string String108 {
            get {
                return ResourceManager.GetString("String108", resourceCulture);
            }
        }
        
        public static string String109 {
            get {
                return ResourceManager.GetString("String109", resourceCulture);
            }
        }
        
        public static string String11 {
            get {
                return ResourceManager.GetString("String11", resourceCulture);
            }
        }
        
        public static string String110 {
            get {
                return ResourceManager.GetString("String110", resourceCulture);
            }
        }
        
        public static string String111 {
            get {
                return ResourceManager.GetString("String111", resourceCulture);
            }
        }
        
        public static string String112 {
            get {
                return ResourceManager.GetString("String112", resourceCulture);
            }
        }
        
        public static string String113 {
            get {
                return ResourceManager.GetString("String113", resourceCulture);
            }
        }
        
        public static string String114 {
            get {
                return ResourceManager.GetString("String114", resourceCulture);
            }
        }
        
        public static string String115 {
            get {
                return ResourceManager.GetString("String115", resourceCulture);
            }
        }
        
        public static string String116 {
            get {
                return ResourceManager.GetString("String116", resourceCulture);
            }
        }
        
        public static string String117 {
            get {
                return ResourceManager.GetString("String117", resourceCulture);
            }
        }
        
        public static string String118 {
            get {
                return ResourceManager.GetString("String118", resourceCulture);
            }
        }
        
        public static string String119 {
            get {
                return ResourceManager.GetString("String119", resourceCulture);
            }
        }
        
        public static string String12 {
            get {
                return ResourceManager.GetString("String12", resourceCulture);
            }
        }
        
        public static string String120 {
            get {
                return ResourceManager.GetString("String120", resourceCulture);
            }
        }
        
        public static string String121 {
            get {
                return ResourceManager.GetString("String121", resourceCulture);
            }
        }
        
        public static string String122 {
            get {
                return ResourceManager.GetString("String122", resourceCulture);
            }
        }
        
        public static string String123 {
            get {
                return ResourceManager.GetString("String123", resourceCulture);
            }
        }
        
        public static string String124 {
            get {
                return ResourceManager.GetString("String124", resourceCulture);
            }
        }
        
        public static string String125 {
            get {
                return ResourceManager.GetString("String125", resourceCulture);
            }
        }
        
        public static string String126 {
            get {
                return ResourceManager.GetString("String126", resourceCulture);
            }
        }
        
        public static string String127 {
            get {
                return ResourceManager.GetString("String127", resourceCulture);
            }
        }
        
        public static string String128 {
            get {
                return ResourceManager.GetString("String128", resourceCulture);
            }
        }
        
        public static string String129 {
            get {
                return ResourceManager.GetString("String129", resourceCulture);
            }
        }
        
        public static string String13 {
            get {
                return ResourceManager.GetString("String13", resourceCulture);
            }
        }
        
        public static string String130 {
            get {
                return ResourceManager.GetString("String130", resourceCulture);
            }
        }
        
        public static string String131 {
            get {
                return ResourceManager.GetString("String131", resourceCulture);
            }
        }
        
        public static string String132 {
            get {
                return ResourceManager.GetString("String132", resourceCulture);
            }
        }
        
        public static string String133 {
            get {
                return ResourceManager.GetString("String133", resourceCulture);
            }
        }
        
        public static string String134 {
            get {
                return ResourceManager.GetString("String134", resourceCulture);
            }
        }
        
        public static string String135 {
            get {
                return ResourceManager.GetString("String135", resourceCulture);
            }
        }
        
        public static string String136 {
            get {
                return ResourceManager.GetString("String136", resourceCulture);
            }
        }
        
        public static string String137 {
            get {
                return ResourceManager.GetString("String137", resourceCulture);
            }
        }
        
        public static string String138 {
            get {
                return ResourceManager.GetString("String138", resourceCulture);
            }
        }
        
        public static string String139 {
            get {
                return ResourceManager.GetString("String139", resourceCulture);
            }
        }
        
        public static string String14 {
            get {
                return ResourceManager.GetString("String14", resourceCulture);
            }
        }
        
        public static string String140 {
            get {
                return ResourceManager.GetString("String140", resourceCulture);
            }
        }
        
        public static string String141 {
            get {
                return ResourceManager.GetString("String141", resourceCulture);
            }
        }
        
        public static string String142 {
            get {
                return ResourceManager.GetString("String142", resourceCulture);
            }
        }
        
        public static string String143 {
            get {
                return ResourceManager.GetString("String143", resourceCulture);
            }
        }
        
        public static string String144 {
            get {
                return ResourceManager.GetString("String144", resourceCulture);
            }
        }
        
        public static string String145 {
            get {
                return ResourceManager.GetString("String145", resourceCulture);
            }
        }
        
        public static string String146 {
            get {
                return ResourceManager.GetString("String146", resourceCulture);
            }
        }
        
        public static string String147 {
            get {
                return ResourceManager.GetString("String147", resourceCulture);
            }
        }
        
        public static string String148 {
            get {
                return ResourceManager.GetString("String148", resourceCulture);
            }
        }
        
        public static string String15 {
            get {
                return ResourceManager.GetString("String15", resourceCulture);
            }
        }
        
        public static string String150 {
            get {
                return ResourceManager.GetString("String150", resourceCulture);
            }
        }
        
        public static string String151 {
            get {
                return ResourceManager.GetString("String151", resourceCulture);
            }
        }
        
        public static string String153 {
            get {
                return ResourceManager.GetString("String153", resourceCulture);
            }
        }
        
        public static string String154 {
            get {
                return ResourceManager.GetString("String154", resourceCulture);
            }
        }
        
        public static string String155 {
            get {
                return ResourceManager.GetString("String155", resourceCulture);
            }
        }
        
        public static string String156 {
            get {
                return ResourceManager.GetString("String156", resourceCulture);
            }
        }
        
        public static string String157 {
            get {
                return ResourceManager.GetString("String157", resourceCulture);
            }
        }
        
        public static string String158 {
            get {
                return ResourceManager.GetString("String158", resourceCulture);
            }
        }
        
        public static string String159 {
            get {
                return ResourceManager.GetString("String159", resourceCulture);
            }
        }
        
        public static string String16 {
            get {
                return ResourceManager.GetString("String16", resourceCulture);
            }
        }
        
        public static string String160 {
            get {
                return ResourceManager.GetString("String160", resourceCulture);
            }
        }
        
        public static string String161 {
            get {
                return ResourceManager.GetString("String161", resourceCulture);
            }
        }
        
        public static string String162 {
            get {
                return ResourceManager.GetString("String162", resourceCulture);
            }
        }
        
        public static string String163 {
            get {
                return ResourceManager.GetString("String163", resourceCulture);
            }
        }
        
        public static string String164 {
            get {
                return ResourceManager.GetString("String164", resourceCulture);
            }
        }
        
        public static string String167 {
            get {
                return ResourceManager.GetString("String167", resourceCulture);
            }
        }
        
        public static string String168 {
            get {
                return ResourceManager.GetString("String168", resourceCulture);
            }
        }
        
        public static string String17 {
            get {
                return ResourceManager.GetString("String17", resourceCulture);
            }
        }
        
        public static string String170 {
            get {
                return ResourceManager.GetString("String170", resourceCulture);
            }
        }
        
        public static string String171 {
            get {
                return ResourceManager.GetString("String171", resourceCulture);
            }
        }
        
        public static string String172 {
            get {
                return ResourceManager.GetString("String172", resourceCulture);
            }
        }
        
        public static string String173 {
            get {
                return ResourceManager.GetString("String173", resourceCulture);
            }
        }
        
        public static string String174 {
            get {
                return ResourceManager.GetString("String174", resourceCulture);
            }
        }
        
        public static string String175 {
            get {
                return ResourceManager.GetString("String175", resourceCulture);
            }
        }
        
        public static string String177 {
            get {
                return ResourceManager.GetString("String177", resourceCulture);
            }
        }
        
        public static string String178 {
            get {
                return ResourceManager.GetString("String178", resourceCulture);
            }
        }
        
        public static string String179 {
            get {
                return ResourceManager.GetString("String179", resourceCulture);
            }
        }
        
        public static string String18 {
            get {
                return ResourceManager.GetString("String18", resourceCulture);
            }
        }
        
        public static string String180 {
            get {
                return ResourceManager.GetString("String180", resourceCulture);
            }
        }
        
        public static string String181 {
            get {
                return ResourceManager.GetString("String181", resourceCulture);
            }
        }
        
        public static string String182 {
            get {
                return ResourceManager.GetString("String182", resourceCulture);
            }
        }
        
        public static string String183 {
            get {
                return ResourceManager.GetString("String183", resourceCulture);
            }
        }
        
        public static string String184 {
            get {
                return ResourceManager.GetString("String184", resourceCulture);
            }
        }
        
        public static string String185 {
            get {
                return ResourceManager.GetString("String185", resourceCulture);
            }
        }
        
        public static string String186 {
            get {
                return ResourceManager.GetString("String186", resourceCulture);
            }
        }
        
        public static string String187 {
            get {
                return ResourceManager.GetString("String187", resourceCulture);
            }
        }
        
        public static string String188 {
            get {
                return ResourceManager.GetString("String188", resourceCulture);
            }
        }
        
        public static string String189 {
            get {
                return ResourceManager.GetString("String189", resourceCulture);
            }
        }
    }
}
