namespace ProgramRelayFBD.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    public partial class Resources {
        
        public static string MeasResult {
            get {
                return ResourceManager.GetString("MeasResult", resourceCulture);
            }
        }
        
        public static string MinutesShort {
            get {
                return ResourceManager.GetString("MinutesShort", resourceCulture);
            }
        }
        
        public static string ModbusFunctionNotSupported {
            get {
                return ResourceManager.GetString("ModbusFunctionNotSupported", resourceCulture);
            }
        }
        
        public static string ModbusRegister {
            get {
                return ResourceManager.GetString("ModbusRegister", resourceCulture);
            }
        }
        
        public static string ModelFactoryNotImplementation {
            get {
                return ResourceManager.GetString("ModelFactoryNotImplementation", resourceCulture);
            }
        }
        
        public static string ModificationDate {
            get {
                return ResourceManager.GetString("ModificationDate", resourceCulture);
            }
        }
        
        public static string ModuleAdding {
            get {
                return ResourceManager.GetString("ModuleAdding", resourceCulture);
            }
        }
        
        public static string ModuleDescriptorWithIdNotFound {
            get {
                return ResourceManager.GetString("ModuleDescriptorWithIdNotFound", resourceCulture);
            }
        }
        
        public static string ModuleNotFound {
            get {
                return ResourceManager.GetString("ModuleNotFound", resourceCulture);
            }
        }
        
        public static string MoveDown {
            get {
                return ResourceManager.GetString("MoveDown", resourceCulture);
            }
        }
        
        public static string MoveUp {
            get {
                return ResourceManager.GetString("MoveUp", resourceCulture);
            }
        }
        
        public static string MustBeDelayLine {
            get {
                return ResourceManager.GetString("MustBeDelayLine", resourceCulture);
            }
        }
        
        public static string MustBeNetInputOrNetOutput {
            get {
                return ResourceManager.GetString("MustBeNetInputOrNetOutput", resourceCulture);
            }
        }
        
        public static string NameVariableIsAlreadyUsed {
            get {
                return ResourceManager.GetString("NameVariableIsAlreadyUsed", resourceCulture);
            }
        }
        
        public static string NeedRestartEnglishString {
            get {
                return ResourceManager.GetString("NeedRestartEnglishString", resourceCulture);
            }
        }
        
        public static string NeedRestartFrenchString {
            get {
                return ResourceManager.GetString("NeedRestartFrenchString", resourceCulture);
            }
        }
        
        public static string NeedRestartGermanyString {
            get {
                return ResourceManager.GetString("NeedRestartGermanyString", resourceCulture);
            }
        }
        
        public static string NeedRestartRussianString {
            get {
                return ResourceManager.GetString("NeedRestartRussianString", resourceCulture);
            }
        }
        
        public static string NeedRestartSpanishString {
            get {
                return ResourceManager.GetString("NeedRestartSpanishString", resourceCulture);
            }
        }
        
        public static string NeedRestartUkrainianString {
            get {
                return ResourceManager.GetString("NeedRestartUkrainianString", resourceCulture);
            }
        }
        
        public static string NegativeInstructionNumber {
            get {
                return ResourceManager.GetString("NegativeInstructionNumber", resourceCulture);
            }
        }
        
        public static string NetDeviceFileNotFound {
            get {
                return ResourceManager.GetString("NetDeviceFileNotFound", resourceCulture);
            }
        }
        
        public static string NetDevices {
            get {
                return ResourceManager.GetString("NetDevices", resourceCulture);
            }
        }
        
        public static string NetworkElementNotSupportedInMacro {
            get {
                return ResourceManager.GetString("NetworkElementNotSupportedInMacro", resourceCulture);
            }
        }
        
        public static string NetworkElementVariableModbusRangeError {
            get {
                return ResourceManager.GetString("NetworkElementVariableModbusRangeError", resourceCulture);
            }
        }
        
        public static string NetworkStorageNotFound {
            get {
                return ResourceManager.GetString("NetworkStorageNotFound", resourceCulture);
            }
        }
        
        public static string NetworkVariable {
            get {
                return ResourceManager.GetString("NetworkVariable", resourceCulture);
            }
        }
        
        public static string NetworkVariableCanNotHaveReferenceFromContainer {
            get {
                return ResourceManager.GetString("NetworkVariableCanNotHaveReferenceFromContainer", resourceCulture);
            }
        }
        
        public static string NetworkVariableHaveSameRegisters {
            get {
                return ResourceManager.GetString("NetworkVariableHaveSameRegisters", resourceCulture);
            }
        }
        
        public static string NetworkVariables {
            get {
                return ResourceManager.GetString("NetworkVariables", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap New_16 {
            get {
                object obj = ResourceManager.GetObject("New_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap New_24 {
            get {
                object obj = ResourceManager.GetObject("New_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string NewPasswordDoNotMatch {
            get {
                return ResourceManager.GetString("NewPasswordDoNotMatch", resourceCulture);
            }
        }
        
        public static string NewProject {
            get {
                return ResourceManager.GetString("NewProject", resourceCulture);
            }
        }
        
        public static string NewRelease {
            get {
                return ResourceManager.GetString("NewRelease", resourceCulture);
            }
        }
        
        public static string NewValue {
            get {
                return ResourceManager.GetString("NewValue", resourceCulture);
            }
        }
        
        public static string NextStep {
            get {
                return ResourceManager.GetString("NextStep", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NodeAlreadyExist {
            get {
                return ResourceManager.GetString("NodeAlreadyExist", resourceCulture);
            }
        }
        
        public static string NodeForDescriptorNotFoundInContainer {
            get {
                return ResourceManager.GetString("NodeForDescriptorNotFoundInContainer", resourceCulture);
            }
        }
        
        public static string NodeNotFound {
            get {
                return ResourceManager.GetString("NodeNotFound", resourceCulture);
            }
        }
        
        public static string NodeValueNotFoundForIndex {
            get {
                return ResourceManager.GetString("NodeValueNotFoundForIndex", resourceCulture);
            }
        }
        
        public static string NodeWithAttributeAlreadyExist {
            get {
                return ResourceManager.GetString("NodeWithAttributeAlreadyExist", resourceCulture);
            }
        }
        
        public static string NoSettings {
            get {
                return ResourceManager.GetString("NoSettings", resourceCulture);
            }
        }
        
        public static string NotAllInputsDefinedInModuleTarget {
            get {
                return ResourceManager.GetString("NotAllInputsDefinedInModuleTarget", resourceCulture);
            }
        }
        
        public static string NotAllOutputsDefinedInModuleTarget {
            get {
                return ResourceManager.GetString("NotAllOutputsDefinedInModuleTarget", resourceCulture);
            }
        }
        
        public static string NotConnectedWithServerCriticalReleases {
            get {
                return ResourceManager.GetString("NotConnectedWithServerCriticalReleases", resourceCulture);
            }
        }
        
        public static string NotConnectedWithServerNewReleases {
            get {
                return ResourceManager.GetString("NotConnectedWithServerNewReleases", resourceCulture);
            }
        }
        
        public static string NotShowAgainCommandText {
            get {
                return ResourceManager.GetString("NotShowAgainCommandText", resourceCulture);
            }
        }
        
        public static string NotSupportedDynamicInputType {
            get {
                return ResourceManager.GetString("NotSupportedDynamicInputType", resourceCulture);
            }
        }
        
        public static string NoVariableReferencesOnScheme {
            get {
                return ResourceManager.GetString("NoVariableReferencesOnScheme", resourceCulture);
            }
        }
        
        public static string NullPasteObject {
            get {
                return ResourceManager.GetString("NullPasteObject", resourceCulture);
            }
        }
        
        public static string NumberSign {
            get {
                return ResourceManager.GetString("NumberSign", resourceCulture);
            }
        }
        
        public static string ObjectDoesNotCreateInUiThread {
            get {
                return ResourceManager.GetString("ObjectDoesNotCreateInUiThread", resourceCulture);
            }
        }
        
        public static string ObjectMustBeDerived {
            get {
                return ResourceManager.GetString("ObjectMustBeDerived", resourceCulture);
            }
        }
        
        public static string OhmUnit {
            get {
                return ResourceManager.GetString("OhmUnit", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap OK_16 {
            get {
                object obj = ResourceManager.GetObject("OK_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap OKBorder_16 {
            get {
                object obj = ResourceManager.GetObject("OKBorder_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap OKGrey_16 {
            get {
                object obj = ResourceManager.GetObject("OKGrey_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string OldComponents {
            get {
                return ResourceManager.GetString("OldComponents", resourceCulture);
            }
        }
        
        public static string OngoingProgress {
            get {
                return ResourceManager.GetString("OngoingProgress", resourceCulture);
            }
        }
        
        public static string OnlineBase {
            get {
                return ResourceManager.GetString("OnlineBase", resourceCulture);
            }
        }
        
        public static string OnlineDebug_CompilationWasUnsuccessful {
            get {
                return ResourceManager.GetString("OnlineDebug_CompilationWasUnsuccessful", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DataSizeTooSmall {
            get {
                return ResourceManager.GetString("OnlineDebug_DataSizeTooSmall", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceDoesNotContainProgram {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceDoesNotContainProgram", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceNotAnswered {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceNotAnswered", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceNotAnsweredStepTwo {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceNotAnsweredStepTwo", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceWasRestarted {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceWasRestarted", resourceCulture);
            }
        }
        
        public static string OnlineDebug_FrameSizeTooSmall {
            get {
                return ResourceManager.GetString("OnlineDebug_FrameSizeTooSmall", resourceCulture);
            }
        }
        
        public static string OnlineDebug_InvalidCommandNumber {
            get {
                return ResourceManager.GetString("OnlineDebug_InvalidCommandNumber", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ModeWasNotEnabled {
            get {
                return ResourceManager.GetString("OnlineDebug_ModeWasNotEnabled", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ModeWasNotRunned {
            get {
                return ResourceManager.GetString("OnlineDebug_ModeWasNotRunned", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ProgramIsDisabled {
            get {
                return ResourceManager.GetString("OnlineDebug_ProgramIsDisabled", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ShouldUpdateFirmware {
            get {
                return ResourceManager.GetString("OnlineDebug_ShouldUpdateFirmware", resourceCulture);
            }
        }
        
        public static string OnlineDebug_SomethingWentWrong {
            get {
                return ResourceManager.GetString("OnlineDebug_SomethingWentWrong", resourceCulture);
            }
        }
        
        public static string OnlineDebugBufferOverflowWarning {
            get {
                return ResourceManager.GetString("OnlineDebugBufferOverflowWarning", resourceCulture);
            }
        }
        
        public static string OnlineDebugException {
            get {
                return ResourceManager.GetString("OnlineDebugException", resourceCulture);
            }
        }
        
        public static string OnlineDebugging {
            get {
                return ResourceManager.GetString("OnlineDebugging", resourceCulture);
            }
        }
        
        public static string OnlineDebugPanelName {
            get {
                return ResourceManager.GetString("OnlineDebugPanelName", resourceCulture);
            }
        }
        
        public static string OnlyStoreVariableCanHaveDuplicateCell {
            get {
                return ResourceManager.GetString("OnlyStoreVariableCanHaveDuplicateCell", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Open_16 {
            get {
                object obj = ResourceManager.GetObject("Open_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Open_24 {
            get {
                object obj = ResourceManager.GetObject("Open_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string OpenMacroUnsupportedComponentMessage {
            get {
                return ResourceManager.GetString("OpenMacroUnsupportedComponentMessage", resourceCulture);
            }
        }
        
        public static string OperationCanceled {
            get {
                return ResourceManager.GetString("OperationCanceled", resourceCulture);
            }
        }
        
        public static string OperationResults {
            get {
                return ResourceManager.GetString("OperationResults", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Output_16 {
            get {
                object obj = ResourceManager.GetObject("Output_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Output_24 {
            get {
                object obj = ResourceManager.GetObject("Output_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string OutputBitMaskVariableNotCreated {
            get {
                return ResourceManager.GetString("OutputBitMaskVariableNotCreated", resourceCulture);
            }
        }
        
        public static string OutputBitMaskVariableNotFound {
            get {
                return ResourceManager.GetString("OutputBitMaskVariableNotFound", resourceCulture);
            }
        }
        
        public static string OutputName {
            get {
                return ResourceManager.GetString("OutputName", resourceCulture);
            }
        }
        
        public static string OutputNetworkVariable {
            get {
                return ResourceManager.GetString("OutputNetworkVariable", resourceCulture);
            }
        }
        
        public static string Outputs {
            get {
                return ResourceManager.GetString("Outputs", resourceCulture);
            }
        }
        
        public static string OutputType {
            get {
                return ResourceManager.GetString("OutputType", resourceCulture);
            }
        }
        
        public static string OutputTypeDescription {
            get {
                return ResourceManager.GetString("OutputTypeDescription", resourceCulture);
            }
        }
        
        public static string OutputVariableCanNotBeBitMask {
            get {
                return ResourceManager.GetString("OutputVariableCanNotBeBitMask", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Overlay_cancel {
            get {
                object obj = ResourceManager.GetObject("Overlay_cancel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PageHasWrongData {
            get {
                return ResourceManager.GetString("PageHasWrongData", resourceCulture);
            }
        }
        
        public static string PageTitle {
            get {
                return ResourceManager.GetString("PageTitle", resourceCulture);
            }
        }
        
        public static string PageTitleNotDefined {
            get {
                return ResourceManager.GetString("PageTitleNotDefined", resourceCulture);
            }
        }
        
        public static string ParameterAsInputOrOutputValidationError {
            get {
                return ResourceManager.GetString("ParameterAsInputOrOutputValidationError", resourceCulture);
            }
        }
        
        public static string ParameterDefaultValueOutOfRangeError {
            get {
                return ResourceManager.GetString("ParameterDefaultValueOutOfRangeError", resourceCulture);
            }
        }
        
        public static string ParameterInFbPropertyName {
            get {
                return ResourceManager.GetString("ParameterInFbPropertyName", resourceCulture);
            }
        }
        
        public static string ParametersSettingsPanel {
            get {
                return ResourceManager.GetString("ParametersSettingsPanel", resourceCulture);
            }
        }
        
        public static string ParameterTypeNotDefined {
            get {
                return ResourceManager.GetString("ParameterTypeNotDefined", resourceCulture);
            }
        }
        
        public static string ParameterTypeOrSizeValidationError {
            get {
                return ResourceManager.GetString("ParameterTypeOrSizeValidationError", resourceCulture);
            }
        }
        
        public static string ParameterUniqueIdValidationError {
            get {
                return ResourceManager.GetString("ParameterUniqueIdValidationError", resourceCulture);
            }
        }
        
        public static string ParameterValueMustBeInRange {
            get {
                return ResourceManager.GetString("ParameterValueMustBeInRange", resourceCulture);
            }
        }
        
        public static string ParentElementMustBeDerivedFromElement {
            get {
                return ResourceManager.GetString("ParentElementMustBeDerivedFromElement", resourceCulture);
            }
        }
        
        public static string ParentElementNotDefined {
            get {
                return ResourceManager.GetString("ParentElementNotDefined", resourceCulture);
            }
        }
        
        public static string PasswordChangeTitle {
            get {
                return ResourceManager.GetString("PasswordChangeTitle", resourceCulture);
            }
        }
        
        public static string PasswordCheckDoNotMacth {
            get {
                return ResourceManager.GetString("PasswordCheckDoNotMacth", resourceCulture);
            }
        }
        
        public static string PasswordCheckFail {
            get {
                return ResourceManager.GetString("PasswordCheckFail", resourceCulture);
            }
        }
        
        public static string PasswordCreateTitle {
            get {
                return ResourceManager.GetString("PasswordCreateTitle", resourceCulture);
            }
        }
        
        public static string PasswordEnterTitle {
            get {
                return ResourceManager.GetString("PasswordEnterTitle", resourceCulture);
            }
        }
        
        public static string PasswordFree {
            get {
                return ResourceManager.GetString("PasswordFree", resourceCulture);
            }
        }
        
        public static string PasswordProtected {
            get {
                return ResourceManager.GetString("PasswordProtected", resourceCulture);
            }
        }
        
        public static string PasswordProtectionSupported {
            get {
                return ResourceManager.GetString("PasswordProtectionSupported", resourceCulture);
            }
        }
        
        public static string PasswordWriteFail {
            get {
                return ResourceManager.GetString("PasswordWriteFail", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Paste_16 {
            get {
                object obj = ResourceManager.GetObject("Paste_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Paste_24 {
            get {
                object obj = ResourceManager.GetObject("Paste_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PasteErrorCannotCreateNewMasterVariables {
            get {
                return ResourceManager.GetString("PasteErrorCannotCreateNewMasterVariables", resourceCulture);
            }
        }
        
        public static string PasteErrorCannotCreateNewSlaveVariables {
            get {
                return ResourceManager.GetString("PasteErrorCannotCreateNewSlaveVariables", resourceCulture);
            }
        }
        
        public static string PasteErrorSameSlotSlaveRequired {
            get {
                return ResourceManager.GetString("PasteErrorSameSlotSlaveRequired", resourceCulture);
            }
        }
        
        public static string PasteFloatNotSupported {
            get {
                return ResourceManager.GetString("PasteFloatNotSupported", resourceCulture);
            }
        }
        
        public static string PasteFromClipboard {
            get {
                return ResourceManager.GetString("PasteFromClipboard", resourceCulture);
            }
        }
        
        public static string PasteNetworkVariablesNotSupportedInMacro {
            get {
                return ResourceManager.GetString("PasteNetworkVariablesNotSupportedInMacro", resourceCulture);
            }
        }
        
        public static string PasteRetainNotSupported {
            get {
                return ResourceManager.GetString("PasteRetainNotSupported", resourceCulture);
            }
        }
        
        public static string PasteServiceVariablesNotSupported {
            get {
                return ResourceManager.GetString("PasteServiceVariablesNotSupported", resourceCulture);
            }
        }
        
        public static string PasteString {
            get {
                return ResourceManager.GetString("PasteString", resourceCulture);
            }
        }
        
        public static string PastingMacro {
            get {
                return ResourceManager.GetString("PastingMacro", resourceCulture);
            }
        }
        
        public static string PeriodWithMs {
            get {
                return ResourceManager.GetString("PeriodWithMs", resourceCulture);
            }
        }
        
        public static string PermissibleCurrentValueRange {
            get {
                return ResourceManager.GetString("PermissibleCurrentValueRange", resourceCulture);
            }
        }
        
        public static string PermissibleResistanceValueRange {
            get {
                return ResourceManager.GetString("PermissibleResistanceValueRange", resourceCulture);
            }
        }
        
        public static string PermissibleVoltageValueRange {
            get {
                return ResourceManager.GetString("PermissibleVoltageValueRange", resourceCulture);
            }
        }
        
        public static string PID_cmdLessParameterName {
            get {
                return ResourceManager.GetString("PID_cmdLessParameterName", resourceCulture);
            }
        }
        
        public static string PID_cmdMoreParameterName {
            get {
                return ResourceManager.GetString("PID_cmdMoreParameterName", resourceCulture);
            }
        }
        
        public static string PID_lessParameterName {
            get {
                return ResourceManager.GetString("PID_lessParameterName", resourceCulture);
            }
        }
        
        public static string PID_ManualControl {
            get {
                return ResourceManager.GetString("PID_ManualControl", resourceCulture);
            }
        }
        
        public static string PID_ModeParameterDescription {
            get {
                return ResourceManager.GetString("PID_ModeParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_moreParameterName {
            get {
                return ResourceManager.GetString("PID_moreParameterName", resourceCulture);
            }
        }
        
        public static string PID_OEtypeParameterDescription {
            get {
                return ResourceManager.GetString("PID_OEtypeParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_OutputTypeParameterName {
            get {
                return ResourceManager.GetString("PID_OutputTypeParameterName", resourceCulture);
            }
        }
        
        public static string PID_PowerCategoryName {
            get {
                return ResourceManager.GetString("PID_PowerCategoryName", resourceCulture);
            }
        }
        
        public static string PID_PowerOutputType {
            get {
                return ResourceManager.GetString("PID_PowerOutputType", resourceCulture);
            }
        }
        
        public static string PID_Pv0ParameterDescription {
            get {
                return ResourceManager.GetString("PID_Pv0ParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_Pv0ParameterName {
            get {
                return ResourceManager.GetString("PID_Pv0ParameterName", resourceCulture);
            }
        }
        
        public static string PID_RegAnalogOutputType {
            get {
                return ResourceManager.GetString("PID_RegAnalogOutputType", resourceCulture);
            }
        }
        
        public static string PID_RegCategoryName {
            get {
                return ResourceManager.GetString("PID_RegCategoryName", resourceCulture);
            }
        }
        
        public static string PID_RegDiscreteOutputType {
            get {
                return ResourceManager.GetString("PID_RegDiscreteOutputType", resourceCulture);
            }
        }
        
        public static string PID_TimpParameterDescription {
            get {
                return ResourceManager.GetString("PID_TimpParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_TimpParameterName {
            get {
                return ResourceManager.GetString("PID_TimpParameterName", resourceCulture);
            }
        }
        
        public static string PID_TsmParameterDescription {
            get {
                return ResourceManager.GetString("PID_TsmParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_TsmParameterName {
            get {
                return ResourceManager.GetString("PID_TsmParameterName", resourceCulture);
            }
        }
        
        public static string PID_XnParameterDescription {
            get {
                return ResourceManager.GetString("PID_XnParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_XnParameterName {
            get {
                return ResourceManager.GetString("PID_XnParameterName", resourceCulture);
            }
        }
        
        public static string PID_YluftParameterDescription {
            get {
                return ResourceManager.GetString("PID_YluftParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_YluftParameterName {
            get {
                return ResourceManager.GetString("PID_YluftParameterName", resourceCulture);
            }
        }
        
        public static string PIDToDeleteFoundText {
            get {
                return ResourceManager.GetString("PIDToDeleteFoundText", resourceCulture);
            }
        }
        
        public static string PluginAccessError {
            get {
                return ResourceManager.GetString("PluginAccessError", resourceCulture);
            }
        }
        
        public static string PorogSpParameterDescription {
            get {
                return ResourceManager.GetString("PorogSpParameterDescription", resourceCulture);
            }
        }
        
        public static string PorogSpParameterName {
            get {
                return ResourceManager.GetString("PorogSpParameterName", resourceCulture);
            }
        }
        
        public static string PortNameNotDefined {
            get {
                return ResourceManager.GetString("PortNameNotDefined", resourceCulture);
            }
        }
        
        public static string PortNotFound {
            get {
                return ResourceManager.GetString("PortNotFound", resourceCulture);
            }
        }
        
        public static string PrimitiveCollectionNotDefined {
            get {
                return ResourceManager.GetString("PrimitiveCollectionNotDefined", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Print_16 {
            get {
                object obj = ResourceManager.GetObject("Print_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Print_24 {
            get {
                object obj = ResourceManager.GetObject("Print_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PrmCalibrationAddedToDeviceWarning {
            get {
                return ResourceManager.GetString("PrmCalibrationAddedToDeviceWarning", resourceCulture);
            }
        }
        
        public static string PrmConnectionError {
            get {
                return ResourceManager.GetString("PrmConnectionError", resourceCulture);
            }
        }
        
        public static string ProcessingClipboardData {
            get {
                return ResourceManager.GetString("ProcessingClipboardData", resourceCulture);
            }
        }
        
        public static string ProcessingSelectedObjects {
            get {
                return ResourceManager.GetString("ProcessingSelectedObjects", resourceCulture);
            }
        }
        
        public static string ProgramsAreNotCompatible {
            get {
                return ResourceManager.GetString("ProgramsAreNotCompatible", resourceCulture);
            }
        }
        
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        public static string ProjectCopyWillSaveToBackup {
            get {
                return ResourceManager.GetString("ProjectCopyWillSaveToBackup", resourceCulture);
            }
        }
        
        public static string ProjectFileCorrupted {
            get {
                return ResourceManager.GetString("ProjectFileCorrupted", resourceCulture);
            }
        }
        
        public static string ProjectInformation {
            get {
                return ResourceManager.GetString("ProjectInformation", resourceCulture);
            }
        }
        
        public static string ProjectNotDefined {
            get {
                return ResourceManager.GetString("ProjectNotDefined", resourceCulture);
            }
        }
        
        public static string PropertiesString {
            get {
                return ResourceManager.GetString("PropertiesString", resourceCulture);
            }
        }
        
        public static string PropertyForRestoreValueNotFound {
            get {
                return ResourceManager.GetString("PropertyForRestoreValueNotFound", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Misc {
            get {
                return ResourceManager.GetString("PropertyGrid_Misc", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridAlphabetical_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridAlphabetical_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridAlphabetical_24 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridAlphabetical_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridCategory_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridCategory_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridCategory_24 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridCategory_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridProperty_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridProperty_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridProperty_24 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridProperty_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PropertySectionNotFoundByParameterId {
            get {
                return ResourceManager.GetString("PropertySectionNotFoundByParameterId", resourceCulture);
            }
        }
        
        public static string QuickSettingsParameterHidesByAttribute {
            get {
                return ResourceManager.GetString("QuickSettingsParameterHidesByAttribute", resourceCulture);
            }
        }
        
        public static string RamSectionNotDefined {
            get {
                return ResourceManager.GetString("RamSectionNotDefined", resourceCulture);
            }
        }
        
        public static string ReadDateAndTime {
            get {
                return ResourceManager.GetString("ReadDateAndTime", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ReadFromFB_16 {
            get {
                object obj = ResourceManager.GetObject("ReadFromFB_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ReadFromFB_24 {
            get {
                object obj = ResourceManager.GetObject("ReadFromFB_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReadFunction {
            get {
                return ResourceManager.GetString("ReadFunction", resourceCulture);
            }
        }
        
        public static string ReadProjectFileText {
            get {
                return ResourceManager.GetString("ReadProjectFileText", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ReassignNumbers_16 {
            get {
                object obj = ResourceManager.GetObject("ReassignNumbers_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ReassignNumbers_24 {
            get {
                object obj = ResourceManager.GetObject("ReassignNumbers_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReceivedDataBlockMoreCalculated {
            get {
                return ResourceManager.GetString("ReceivedDataBlockMoreCalculated", resourceCulture);
            }
        }
        
        public static string RecursiveMacroCopyRestricted {
            get {
                return ResourceManager.GetString("RecursiveMacroCopyRestricted", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Redo_16 {
            get {
                object obj = ResourceManager.GetObject("Redo_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Redo_24 {
            get {
                object obj = ResourceManager.GetObject("Redo_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RedoCommandIsFault {
            get {
                return ResourceManager.GetString("RedoCommandIsFault", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Reference_16 {
            get {
                object obj = ResourceManager.GetObject("Reference_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Reference_24 {
            get {
                object obj = ResourceManager.GetObject("Reference_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReferencesCountMoreOne {
            get {
                return ResourceManager.GetString("ReferencesCountMoreOne", resourceCulture);
            }
        }
        
        public static string ReferencesFromVisualizationToDeleteFound {
            get {
                return ResourceManager.GetString("ReferencesFromVisualizationToDeleteFound", resourceCulture);
            }
        }
        
        public static string ReformatLibraryComponents {
            get {
                return ResourceManager.GetString("ReformatLibraryComponents", resourceCulture);
            }
        }
    }
}
