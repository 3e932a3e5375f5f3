namespace ProgramRelayFBD.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    public partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static string CommandReadError {
            get {
                return ResourceManager.GetString("CommandReadError", resourceCulture);
            }
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ProgramRelayFBD.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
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
        
        public static System.Drawing.Bitmap About_16 {
            get {
                object obj = ResourceManager.GetObject("About_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Access {
            get {
                return ResourceManager.GetString("Access", resourceCulture);
            }
        }
        
        public static string ActiveViewNotDefined {
            get {
                return ResourceManager.GetString("ActiveViewNotDefined", resourceCulture);
            }
        }
        
        public static string AddExtensionModule {
            get {
                return ResourceManager.GetString("AddExtensionModule", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap AddFolder16 {
            get {
                object obj = ResourceManager.GetObject("AddFolder16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap AddInput_16 {
            get {
                object obj = ResourceManager.GetObject("AddInput_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap AddOutput_16 {
            get {
                object obj = ResourceManager.GetObject("AddOutput_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string AddToWatchListString {
            get {
                return ResourceManager.GetString("AddToWatchListString", resourceCulture);
            }
        }
        
        public static string AddressBitAndFuncBusyChangeRegisterOrFunc {
            get {
                return ResourceManager.GetString("AddressBitAndFuncBusyChangeRegisterOrFunc", resourceCulture);
            }
        }
        
        public static string AlgorithmGroup {
            get {
                return ResourceManager.GetString("AlgorithmGroup", resourceCulture);
            }
        }
        
        public static string AlgorithmInformation {
            get {
                return ResourceManager.GetString("AlgorithmInformation", resourceCulture);
            }
        }
        
        public static string AlgorithmNumber {
            get {
                return ResourceManager.GetString("AlgorithmNumber", resourceCulture);
            }
        }
        
        public static string AlgorithmVersion {
            get {
                return ResourceManager.GetString("AlgorithmVersion", resourceCulture);
            }
        }
        
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        public static string AnyDeviceNotFound {
            get {
                return ResourceManager.GetString("AnyDeviceNotFound", resourceCulture);
            }
        }
        
        public static string AppTitle {
            get {
                return ResourceManager.GetString("AppTitle", resourceCulture);
            }
        }
        
        public static string ApplicationSettings {
            get {
                return ResourceManager.GetString("ApplicationSettings", resourceCulture);
            }
        }
        
        public static string ArrayElementType {
            get {
                return ResourceManager.GetString("ArrayElementType", resourceCulture);
            }
        }
        
        public static string ArrayElementTypeDescription {
            get {
                return ResourceManager.GetString("ArrayElementTypeDescription", resourceCulture);
            }
        }
        
        public static string ArrayRange {
            get {
                return ResourceManager.GetString("ArrayRange", resourceCulture);
            }
        }
        
        public static string ArrayRangeDescription {
            get {
                return ResourceManager.GetString("ArrayRangeDescription", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ArrayVariable_16 {
            get {
                object obj = ResourceManager.GetObject("ArrayVariable_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ArrowDown {
            get {
                object obj = ResourceManager.GetObject("ArrowDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ArrowUp {
            get {
                object obj = ResourceManager.GetObject("ArrowUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string AsciiValidSymbols {
            get {
                return ResourceManager.GetString("AsciiValidSymbols", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Attach_16 {
            get {
                object obj = ResourceManager.GetObject("Attach_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Autosave {
            get {
                return ResourceManager.GetString("Autosave", resourceCulture);
            }
        }
        
        public static string AutosaveDefaultDirectoryNotification {
            get {
                return ResourceManager.GetString("AutosaveDefaultDirectoryNotification", resourceCulture);
            }
        }
        
        public static string AutosavePeriodValueRange {
            get {
                return ResourceManager.GetString("AutosavePeriodValueRange", resourceCulture);
            }
        }
        
        public static string BindToVariableWithReferenceFromContainerNotSupported {
            get {
                return ResourceManager.GetString("BindToVariableWithReferenceFromContainerNotSupported", resourceCulture);
            }
        }
        
        public static string Boolean {
            get {
                return ResourceManager.GetString("Boolean", resourceCulture);
            }
        }
        
        public static string BooleanType {
            get {
                return ResourceManager.GetString("BooleanType", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap BooleanVariable_16 {
            get {
                object obj = ResourceManager.GetObject("BooleanVariable_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string BreakConnectorFound {
            get {
                return ResourceManager.GetString("BreakConnectorFound", resourceCulture);
            }
        }
        
        public static string CalibrationNotSupportedForCurrentDeviceWithModules {
            get {
                return ResourceManager.GetString("CalibrationNotSupportedForCurrentDeviceWithModules", resourceCulture);
            }
        }
        
        public static string Calibration_CannotWriteMultipleParametersRetry {
            get {
                return ResourceManager.GetString("Calibration_CannotWriteMultipleParametersRetry", resourceCulture);
            }
        }
        
        public static string Calibration_CdmHigherRange {
            get {
                return ResourceManager.GetString("Calibration_CdmHigherRange", resourceCulture);
            }
        }
        
        public static string Calibration_CdmLowerRange {
            get {
                return ResourceManager.GetString("Calibration_CdmLowerRange", resourceCulture);
            }
        }
        
        public static string Calibration_CdmSignal {
            get {
                return ResourceManager.GetString("Calibration_CdmSignal", resourceCulture);
            }
        }
        
        public static string Calibration_MaxPointTooltipWithRange {
            get {
                return ResourceManager.GetString("Calibration_MaxPointTooltipWithRange", resourceCulture);
            }
        }
        
        public static string Calibration_MaxPointUnitTemplate {
            get {
                return ResourceManager.GetString("Calibration_MaxPointUnitTemplate", resourceCulture);
            }
        }
        
        public static string Calibration_MeasureCdmUserStep {
            get {
                return ResourceManager.GetString("Calibration_MeasureCdmUserStep", resourceCulture);
            }
        }
        
        public static string Calibration_MidPointTooltipWithRange {
            get {
                return ResourceManager.GetString("Calibration_MidPointTooltipWithRange", resourceCulture);
            }
        }
        
        public static string Calibration_MidPointUnitTemplate {
            get {
                return ResourceManager.GetString("Calibration_MidPointUnitTemplate", resourceCulture);
            }
        }
        
        public static string Calibration_MinPointTooltipWithRange {
            get {
                return ResourceManager.GetString("Calibration_MinPointTooltipWithRange", resourceCulture);
            }
        }
        
        public static string Calibration_MinPointUnitTemplate {
            get {
                return ResourceManager.GetString("Calibration_MinPointUnitTemplate", resourceCulture);
            }
        }
        
        public static string CanNotCreateVariableElement {
            get {
                return ResourceManager.GetString("CanNotCreateVariableElement", resourceCulture);
            }
        }
        
        public static string CanNotLoadPage {
            get {
                return ResourceManager.GetString("CanNotLoadPage", resourceCulture);
            }
        }
        
        public static string CanNotOpeFile {
            get {
                return ResourceManager.GetString("CanNotOpeFile", resourceCulture);
            }
        }
        
        public static string CanNotPutReadCommandIntoCommandBlock {
            get {
                return ResourceManager.GetString("CanNotPutReadCommandIntoCommandBlock", resourceCulture);
            }
        }
        
        public static string CannotGetModels {
            get {
                return ResourceManager.GetString("CannotGetModels", resourceCulture);
            }
        }
        
        public static string CannotOpenFileDueFormat {
            get {
                return ResourceManager.GetString("CannotOpenFileDueFormat", resourceCulture);
            }
        }
        
        public static string CantCreateReadOnlyStoreVariable {
            get {
                return ResourceManager.GetString("CantCreateReadOnlyStoreVariable", resourceCulture);
            }
        }
        
        public static string CantUseVariableForModbusAndVisualization {
            get {
                return ResourceManager.GetString("CantUseVariableForModbusAndVisualization", resourceCulture);
            }
        }
        
        public static string CharactersCountsMustBeLess {
            get {
                return ResourceManager.GetString("CharactersCountsMustBeLess", resourceCulture);
            }
        }
        
        public static string ChildElementOfMacroNotFound {
            get {
                return ResourceManager.GetString("ChildElementOfMacroNotFound", resourceCulture);
            }
        }
        
        public static string ChildElementOfMacroNotFoundWithoutParent {
            get {
                return ResourceManager.GetString("ChildElementOfMacroNotFoundWithoutParent", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Clean_16 {
            get {
                object obj = ResourceManager.GetObject("Clean_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ClearFilterVariablesButtonTooltip {
            get {
                return ResourceManager.GetString("ClearFilterVariablesButtonTooltip", resourceCulture);
            }
        }
        
        public static string CollapseAllArays {
            get {
                return ResourceManager.GetString("CollapseAllArays", resourceCulture);
            }
        }
        
        public static string CommandBlockBufferOverflow {
            get {
                return ResourceManager.GetString("CommandBlockBufferOverflow", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Comment_24 {
            get {
                object obj = ResourceManager.GetObject("Comment_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string CompilerCanNotDefineElementType {
            get {
                return ResourceManager.GetString("CompilerCanNotDefineElementType", resourceCulture);
            }
        }
        
        public static string CompilerRecursionMessage {
            get {
                return ResourceManager.GetString("CompilerRecursionMessage", resourceCulture);
            }
        }
        
        public static string ComponentConverted {
            get {
                return ResourceManager.GetString("ComponentConverted", resourceCulture);
            }
        }
        
        public static string ComponentConvertionError {
            get {
                return ResourceManager.GetString("ComponentConvertionError", resourceCulture);
            }
        }
        
        public static string ComponentGroupMissing {
            get {
                return ResourceManager.GetString("ComponentGroupMissing", resourceCulture);
            }
        }
        
        public static string ComponentLoadedToLibrary {
            get {
                return ResourceManager.GetString("ComponentLoadedToLibrary", resourceCulture);
            }
        }
        
        public static string ComponentManagerOnlineProxyDisposed {
            get {
                return ResourceManager.GetString("ComponentManagerOnlineProxyDisposed", resourceCulture);
            }
        }
        
        public static string ComponentMetaDataMissingFileError {
            get {
                return ResourceManager.GetString("ComponentMetaDataMissingFileError", resourceCulture);
            }
        }
        
        public static string ComponentMissingFileError {
            get {
                return ResourceManager.GetString("ComponentMissingFileError", resourceCulture);
            }
        }
        
        public static string ComponentRemoveError {
            get {
                return ResourceManager.GetString("ComponentRemoveError", resourceCulture);
            }
        }
        
        public static string ComponentRemoved {
            get {
                return ResourceManager.GetString("ComponentRemoved", resourceCulture);
            }
        }
        
        public static string ComponentSuccesfullyLoaded {
            get {
                return ResourceManager.GetString("ComponentSuccesfullyLoaded", resourceCulture);
            }
        }
        
        public static string ComponentSupportedVersion {
            get {
                return ResourceManager.GetString("ComponentSupportedVersion", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Components_16 {
            get {
                object obj = ResourceManager.GetObject("Components_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ConfigurationMustContainAtLeastOneDevice {
            get {
                return ResourceManager.GetString("ConfigurationMustContainAtLeastOneDevice", resourceCulture);
            }
        }
        
        public static string ConfirmOfDeleteFromLibrary {
            get {
                return ResourceManager.GetString("ConfirmOfDeleteFromLibrary", resourceCulture);
            }
        }
        
        public static string ConnectServerException {
            get {
                return ResourceManager.GetString("ConnectServerException", resourceCulture);
            }
        }
        
        public static string ConnectedDeviceNotEqualsProjectDevice {
            get {
                return ResourceManager.GetString("ConnectedDeviceNotEqualsProjectDevice", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ConnectionSerial_16 {
            get {
                object obj = ResourceManager.GetObject("ConnectionSerial_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ConsistencyValidationErrorFileNameLengthIsTooLarge {
            get {
                return ResourceManager.GetString("ConsistencyValidationErrorFileNameLengthIsTooLarge", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Constant_24 {
            get {
                object obj = ResourceManager.GetObject("Constant_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ContainerByNameNotFound {
            get {
                return ResourceManager.GetString("ContainerByNameNotFound", resourceCulture);
            }
        }
        
        public static string Contains {
            get {
                return ResourceManager.GetString("Contains", resourceCulture);
            }
        }
        
        public static string DeviceDescription_UpTo {
            get {
                return ResourceManager.GetString("DeviceDescription_UpTo", resourceCulture);
            }
        }
        
        public static string String544 {
            get {
                return ResourceManager.GetString("String544", resourceCulture);
            }
        }
        
        public static string DeviceName {
            get {
                return ResourceManager.GetString("DeviceName", resourceCulture);
            }
        }
        
        public static string CsvImport_CopyToBuffer {
            get {
                return ResourceManager.GetString("CsvImport_CopyToBuffer", resourceCulture);
            }
        }
        
        public static string ContainerFileNotDefined {
            get {
                return ResourceManager.GetString("ContainerFileNotDefined", resourceCulture);
            }
        }
        
        public static string ContainerDescriptionNotFound {
            get {
                return ResourceManager.GetString("ContainerDescriptionNotFound", resourceCulture);
            }
        }
        
        public static string ContainerHasFewEntriesInLinker {
            get {
                return ResourceManager.GetString("ContainerHasFewEntriesInLinker", resourceCulture);
            }
        }
        
        public static string ContainerHasNoNodeWithModeParamIdError {
            get {
                return ResourceManager.GetString("ContainerHasNoNodeWithModeParamIdError", resourceCulture);
            }
        }
        
        public static string ContainerNameNotUnique {
            get {
                return ResourceManager.GetString("ContainerNameNotUnique", resourceCulture);
            }
        }
        
        public static string ContainerParameterNotFound {
            get {
                return ResourceManager.GetString("ContainerParameterNotFound", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ConvertToBit_16 {
            get {
                object obj = ResourceManager.GetObject("ConvertToBit_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ConvertToBit_24 {
            get {
                object obj = ResourceManager.GetObject("ConvertToBit_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ConvertToFloat_16 {
            get {
                object obj = ResourceManager.GetObject("ConvertToFloat_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ConvertToFloat_24 {
            get {
                object obj = ResourceManager.GetObject("ConvertToFloat_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ConvertToInt_16 {
            get {
                object obj = ResourceManager.GetObject("ConvertToInt_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ConvertToInt_24 {
            get {
                object obj = ResourceManager.GetObject("ConvertToInt_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string CopyString {
            get {
                return ResourceManager.GetString("CopyString", resourceCulture);
            }
        }
        
        public static string CopyToClipboard {
            get {
                return ResourceManager.GetString("CopyToClipboard", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Copy_16 {
            get {
                object obj = ResourceManager.GetObject("Copy_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Copy_24 {
            get {
                object obj = ResourceManager.GetObject("Copy_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string CopyingElementsToMacro {
            get {
                return ResourceManager.GetString("CopyingElementsToMacro", resourceCulture);
            }
        }
        
        public static string CreateNewVariable {
            get {
                return ResourceManager.GetString("CreateNewVariable", resourceCulture);
            }
        }
        
        public static string CreateStFunctionBlockText {
            get {
                return ResourceManager.GetString("CreateStFunctionBlockText", resourceCulture);
            }
        }
        
        public static string CreateStFunctionText {
            get {
                return ResourceManager.GetString("CreateStFunctionText", resourceCulture);
            }
        }
        
        public static string CreateVariable {
            get {
                return ResourceManager.GetString("CreateVariable", resourceCulture);
            }
        }
        
        public static string CreationDate {
            get {
                return ResourceManager.GetString("CreationDate", resourceCulture);
            }
        }
        
        public static string CreationDateIsUnknown {
            get {
                return ResourceManager.GetString("CreationDateIsUnknown", resourceCulture);
            }
        }
        
        public static string CsvImport_BooleanTypeFoundAtNetVariables {
            get {
                return ResourceManager.GetString("CsvImport_BooleanTypeFoundAtNetVariables", resourceCulture);
            }
        }
        
        public static string CsvImport_BracketsInVariableNames {
            get {
                return ResourceManager.GetString("CsvImport_BracketsInVariableNames", resourceCulture);
            }
        }
        
        public static string CsvImport_BracketsInVariableNamesAtRows {
            get {
                return ResourceManager.GetString("CsvImport_BracketsInVariableNamesAtRows", resourceCulture);
            }
        }
        
        public static string CsvImport_CannotOpenFile {
            get {
                return ResourceManager.GetString("CsvImport_CannotOpenFile", resourceCulture);
            }
        }
        
        public static string CsvImport_CsvAddressValueDublicates {
            get {
                return ResourceManager.GetString("CsvImport_CsvAddressValueDublicates", resourceCulture);
            }
        }
        
        public static string CsvImport_CsvNameValueDublicates {
            get {
                return ResourceManager.GetString("CsvImport_CsvNameValueDublicates", resourceCulture);
            }
        }
        
        public static string CsvImport_DifferentArrayElementType {
            get {
                return ResourceManager.GetString("CsvImport_DifferentArrayElementType", resourceCulture);
            }
        }
        
        public static string CsvImport_DifferentArrayElementTypeAtRows {
            get {
                return ResourceManager.GetString("CsvImport_DifferentArrayElementTypeAtRows", resourceCulture);
            }
        }
        
        public static string CsvImport_ElementIndexesAreDuplicated {
            get {
                return ResourceManager.GetString("CsvImport_ElementIndexesAreDuplicated", resourceCulture);
            }
        }
        
        public static string CsvImport_ExpectedArrayElementAtRow {
            get {
                return ResourceManager.GetString("CsvImport_ExpectedArrayElementAtRow", resourceCulture);
            }
        }
        
        public static string CsvImport_Found {
            get {
                return ResourceManager.GetString("CsvImport_Found", resourceCulture);
            }
        }
        
        public static string CsvImport_IncorrectArrayElementType {
            get {
                return ResourceManager.GetString("CsvImport_IncorrectArrayElementType", resourceCulture);
            }
        }
        
        public static string CsvImport_IncorrectArrayElementsOrder {
            get {
                return ResourceManager.GetString("CsvImport_IncorrectArrayElementsOrder", resourceCulture);
            }
        }
        
        public static string CsvImport_IncorrectArrayElementsOrderAtRows {
            get {
                return ResourceManager.GetString("CsvImport_IncorrectArrayElementsOrderAtRows", resourceCulture);
            }
        }
        
        public static string CsvImport_IncorrectArrayLength {
            get {
                return ResourceManager.GetString("CsvImport_IncorrectArrayLength", resourceCulture);
            }
        }
        
        public static string CsvImport_InvalidCellValuesWillBeReplaced {
            get {
                return ResourceManager.GetString("CsvImport_InvalidCellValuesWillBeReplaced", resourceCulture);
            }
        }
        
        public static string CsvImport_InvalidDataInColumn {
            get {
                return ResourceManager.GetString("CsvImport_InvalidDataInColumn", resourceCulture);
            }
        }
        
        public static string CsvImport_InvalidDataInImportFile {
            get {
                return ResourceManager.GetString("CsvImport_InvalidDataInImportFile", resourceCulture);
            }
        }
        
        public static string CsvImport_InvalidValuesInColumn {
            get {
                return ResourceManager.GetString("CsvImport_InvalidValuesInColumn", resourceCulture);
            }
        }
        
        public static string CsvImport_MissingColumn {
            get {
                return ResourceManager.GetString("CsvImport_MissingColumn", resourceCulture);
            }
        }
        
        public static string CsvImport_RegisterDuplicatesBetweenFileAndTable {
            get {
                return ResourceManager.GetString("CsvImport_RegisterDuplicatesBetweenFileAndTable", resourceCulture);
            }
        }
        
        public static string CsvImport_RegisterDuplicatesBetweenFileAndTableWithCount {
            get {
                return ResourceManager.GetString("CsvImport_RegisterDuplicatesBetweenFileAndTableWithCount", resourceCulture);
            }
        }
        
        public static string CsvImport_RegisterIntersectionsBetweenFileAndTable {
            get {
                return ResourceManager.GetString("CsvImport_RegisterIntersectionsBetweenFileAndTable", resourceCulture);
            }
        }
        
        public static string CsvImport_RegisterIntersectionsBetweenFileAndTableWithCount {
            get {
                return ResourceManager.GetString("CsvImport_RegisterIntersectionsBetweenFileAndTableWithCount", resourceCulture);
            }
        }
        
        public static string CsvImport_RegistersIntersection {
            get {
                return ResourceManager.GetString("CsvImport_RegistersIntersection", resourceCulture);
            }
        }
        
        public static string CsvImport_ValuesOutOfRangeInColumn {
            get {
                return ResourceManager.GetString("CsvImport_ValuesOutOfRangeInColumn", resourceCulture);
            }
        }
        
        public static string CsvImport_VariableNameCharacterLimitExceeded {
            get {
                return ResourceManager.GetString("CsvImport_VariableNameCharacterLimitExceeded", resourceCulture);
            }
        }
        
        public static string CsvImport_VariableNameCharacterLimitExceededAtRows {
            get {
                return ResourceManager.GetString("CsvImport_VariableNameCharacterLimitExceededAtRows", resourceCulture);
            }
        }
        
        public static string CsvImport_VariableNamesDuplicatesBetweenFileAndTable {
            get {
                return ResourceManager.GetString("CsvImport_VariableNamesDuplicatesBetweenFileAndTable", resourceCulture);
            }
        }
        
        public static string CsvImport_VariableNamesDuplicatesBetweenFileAndTableWithCount {
            get {
                return ResourceManager.GetString("CsvImport_VariableNamesDuplicatesBetweenFileAndTableWithCount", resourceCulture);
            }
        }
        
        public static string CsvImport_WantToContinue {
            get {
                return ResourceManager.GetString("CsvImport_WantToContinue", resourceCulture);
            }
        }
        
        public static string CsvImport_WrongElementsCatalog {
            get {
                return ResourceManager.GetString("CsvImport_WrongElementsCatalog", resourceCulture);
            }
        }
        
        public static string CsvImport_WrongElementsCatalogAtRows {
            get {
                return ResourceManager.GetString("CsvImport_WrongElementsCatalogAtRows", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Debug_24 {
            get {
                object obj = ResourceManager.GetObject("Debug_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string DefaultMappingParameterEnumValue {
            get {
                return ResourceManager.GetString("DefaultMappingParameterEnumValue", resourceCulture);
            }
        }
        
        public static string DefaultPrgSizeMorePermissible {
            get {
                return ResourceManager.GetString("DefaultPrgSizeMorePermissible", resourceCulture);
            }
        }
        
        public static string DefaultValueLessMinimum {
            get {
                return ResourceManager.GetString("DefaultValueLessMinimum", resourceCulture);
            }
        }
        
        public static string DefaultValueMoreMaximum {
            get {
                return ResourceManager.GetString("DefaultValueMoreMaximum", resourceCulture);
            }
        }
        
        public static string DefineMoreOneVariablesForContainer {
            get {
                return ResourceManager.GetString("DefineMoreOneVariablesForContainer", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DeleteFolder16 {
            get {
                object obj = ResourceManager.GetObject("DeleteFolder16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Delete_16 {
            get {
                object obj = ResourceManager.GetObject("Delete_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string DescriptorNotRemovedWhenSimulatorIsEnabled {
            get {
                return ResourceManager.GetString("DescriptorNotRemovedWhenSimulatorIsEnabled", resourceCulture);
            }
        }
        
        public static string DeserializeInformationMessageException {
            get {
                return ResourceManager.GetString("DeserializeInformationMessageException", resourceCulture);
            }
        }
        
        public static string DetectedElementThatIsNotInLibrary {
            get {
                return ResourceManager.GetString("DetectedElementThatIsNotInLibrary", resourceCulture);
            }
        }
        
        public static string DeviceAddressParameterDisplayName {
            get {
                return ResourceManager.GetString("DeviceAddressParameterDisplayName", resourceCulture);
            }
        }
        
        public static string DeviceAlreadyExists {
            get {
                return ResourceManager.GetString("DeviceAlreadyExists", resourceCulture);
            }
        }
        
        public static string DeviceAndNetworkVariables {
            get {
                return ResourceManager.GetString("DeviceAndNetworkVariables", resourceCulture);
            }
        }
        
        public static string DeviceConfigError {
            get {
                return ResourceManager.GetString("DeviceConfigError", resourceCulture);
            }
        }
        
        public static string DeviceConfigLoadingError {
            get {
                return ResourceManager.GetString("DeviceConfigLoadingError", resourceCulture);
            }
        }
        
        public static string DeviceConnectionError {
            get {
                return ResourceManager.GetString("DeviceConnectionError", resourceCulture);
            }
        }
        
        public static string DeviceDescriptionNotDefined {
            get {
                return ResourceManager.GetString("DeviceDescriptionNotDefined", resourceCulture);
            }
        }
        
        public static string DeviceFileMissing {
            get {
                return ResourceManager.GetString("DeviceFileMissing", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DeviceInfo_16 {
            get {
                object obj = ResourceManager.GetObject("DeviceInfo_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap DeviceInfo_24 {
            get {
                object obj = ResourceManager.GetObject("DeviceInfo_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string DeviceInformationConnectedDeviceFactoryNumber {
            get {
                return ResourceManager.GetString("DeviceInformationConnectedDeviceFactoryNumber", resourceCulture);
            }
        }
        
        public static string DeviceInformationConnectedDeviceName {
            get {
                return ResourceManager.GetString("DeviceInformationConnectedDeviceName", resourceCulture);
            }
        }
        
        public static string DeviceInformationConnectedDeviceVersion {
            get {
                return ResourceManager.GetString("DeviceInformationConnectedDeviceVersion", resourceCulture);
            }
        }
        
        public static string DeviceInformationContainerIsMissing {
            get {
                return ResourceManager.GetString("DeviceInformationContainerIsMissing", resourceCulture);
            }
        }
        
        public static string DeviceInformationEnumParameterMissingStrings {
            get {
                return ResourceManager.GetString("DeviceInformationEnumParameterMissingStrings", resourceCulture);
            }
        }
        
        public static string DeviceInformationParameterAddressIsMissing {
            get {
                return ResourceManager.GetString("DeviceInformationParameterAddressIsMissing", resourceCulture);
            }
        }
        
        public static string DeviceInformationParameterNameIsMissing {
            get {
                return ResourceManager.GetString("DeviceInformationParameterNameIsMissing", resourceCulture);
            }
        }
        
        public static string DeviceInformationParameterWithUidIsMissing {
            get {
                return ResourceManager.GetString("DeviceInformationParameterWithUidIsMissing", resourceCulture);
            }
        }
        
        public static string DeviceInterfaceNotFound {
            get {
                return ResourceManager.GetString("DeviceInterfaceNotFound", resourceCulture);
            }
        }
        
        public static string DeviceIpAddressParameterDisplayName {
            get {
                return ResourceManager.GetString("DeviceIpAddressParameterDisplayName", resourceCulture);
            }
        }
        
        public static string DeviceLoadedToProject {
            get {
                return ResourceManager.GetString("DeviceLoadedToProject", resourceCulture);
            }
        }
        
        public static string DeviceProtectedByPasswordWithUnlockLink {
            get {
                return ResourceManager.GetString("DeviceProtectedByPasswordWithUnlockLink", resourceCulture);
            }
        }
        
        public static string DeviceNotFound {
            get {
                return ResourceManager.GetString("DeviceNotFound", resourceCulture);
            }
        }
        
        public static string DeviceNotSelected {
            get {
                return ResourceManager.GetString("DeviceNotSelected", resourceCulture);
            }
        }
        
        public static string DeviceNotSupported {
            get {
                return ResourceManager.GetString("DeviceNotSupported", resourceCulture);
            }
        }
        
        public static string DeviceOfflineReconnectAndRepeatOperation {
            get {
                return ResourceManager.GetString("DeviceOfflineReconnectAndRepeatOperation", resourceCulture);
            }
        }
        
        public static string DeviceParameterCanNotBeReaded {
            get {
                return ResourceManager.GetString("DeviceParameterCanNotBeReaded", resourceCulture);
            }
        }
        
        public static string DeviceSendWrongCommandBlockData {
            get {
                return ResourceManager.GetString("DeviceSendWrongCommandBlockData", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DeviceSet_16 {
            get {
                object obj = ResourceManager.GetObject("DeviceSet_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap DeviceSet_24 {
            get {
                object obj = ResourceManager.GetObject("DeviceSet_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap DeviceTemplate_16 {
            get {
                object obj = ResourceManager.GetObject("DeviceTemplate_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap DeviceWrite_16 {
            get {
                object obj = ResourceManager.GetObject("DeviceWrite_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap DeviceWrite_24 {
            get {
                object obj = ResourceManager.GetObject("DeviceWrite_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string DevicesAreNotTheSame {
            get {
                return ResourceManager.GetString("DevicesAreNotTheSame", resourceCulture);
            }
        }
        
        public static string DocumentsWithMacroFound {
            get {
                return ResourceManager.GetString("DocumentsWithMacroFound", resourceCulture);
            }
        }
        
        public static string DragDropVariableReferenceUnknownException {
            get {
                return ResourceManager.GetString("DragDropVariableReferenceUnknownException", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DuplicateFolder16 {
            get {
                object obj = ResourceManager.GetObject("DuplicateFolder16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string DuplicateVariable {
            get {
                return ResourceManager.GetString("DuplicateVariable", resourceCulture);
            }
        }
        
        public static string DuplicateView {
            get {
                return ResourceManager.GetString("DuplicateView", resourceCulture);
            }
        }
        
        public static string ELementIdNotFound {
            get {
                return ResourceManager.GetString("ELementIdNotFound", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string EditMacroToResolveConflict {
            get {
                return ResourceManager.GetString("EditMacroToResolveConflict", resourceCulture);
            }
        }
        
        public static string EditMacroToResolveMissingTemplate {
            get {
                return ResourceManager.GetString("EditMacroToResolveMissingTemplate", resourceCulture);
            }
        }
        
        public static string EditPropertyValue {
            get {
                return ResourceManager.GetString("EditPropertyValue", resourceCulture);
            }
        }
        
        public static string ElementDoesNotExistAlready {
            get {
                return ResourceManager.GetString("ElementDoesNotExistAlready", resourceCulture);
            }
        }
        
        public static string ElementDoesNotHavePort {
            get {
                return ResourceManager.GetString("ElementDoesNotHavePort", resourceCulture);
            }
        }
        
        public static string ElementInitialization {
            get {
                return ResourceManager.GetString("ElementInitialization", resourceCulture);
            }
        }
        
        public static string ElementInsertError {
            get {
                return ResourceManager.GetString("ElementInsertError", resourceCulture);
            }
        }
        
        public static string ElementVariable_FindInPanel {
            get {
                return ResourceManager.GetString("ElementVariable_FindInPanel", resourceCulture);
            }
        }
        
        public static string ElementsPaste {
            get {
                return ResourceManager.GetString("ElementsPaste", resourceCulture);
            }
        }
        
        public static string EmptyParamList {
            get {
                return ResourceManager.GetString("EmptyParamList", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Exclamation_10 {
            get {
                object obj = ResourceManager.GetObject("Exclamation_10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Exclamation_24 {
            get {
                object obj = ResourceManager.GetObject("Exclamation_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ExpandAllArays {
            get {
                return ResourceManager.GetString("ExpandAllArays", resourceCulture);
            }
        }
        
        public static string ExportFromLibrarySuccess {
            get {
                return ResourceManager.GetString("ExportFromLibrarySuccess", resourceCulture);
            }
        }
        
        public static string ExportFromLibraryTitle {
            get {
                return ResourceManager.GetString("ExportFromLibraryTitle", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ExportFromLibrary_16 {
            get {
                object obj = ResourceManager.GetObject("ExportFromLibrary_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Exporting_StComponentsContainErrors {
            get {
                return ResourceManager.GetString("Exporting_StComponentsContainErrors", resourceCulture);
            }
        }
        
        public static string ExtensionModuleShort {
            get {
                return ResourceManager.GetString("ExtensionModuleShort", resourceCulture);
            }
        }
        
        public static string ExtensionModules {
            get {
                return ResourceManager.GetString("ExtensionModules", resourceCulture);
            }
        }
        
        public static string FTRIG {
            get {
                return ResourceManager.GetString("FTRIG", resourceCulture);
            }
        }
        
        public static string Failure {
            get {
                return ResourceManager.GetString("Failure", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap FbStCreate_24 {
            get {
                object obj = ResourceManager.GetObject("FbStCreate_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Feadback_24 {
            get {
                object obj = ResourceManager.GetObject("Feadback_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string FewModifiersInLinksSection {
            get {
                return ResourceManager.GetString("FewModifiersInLinksSection", resourceCulture);
            }
        }
        
        public static string FieldValueRangeBold {
            get {
                return ResourceManager.GetString("FieldValueRangeBold", resourceCulture);
            }
        }
        
        public static string FileChoosing {
            get {
                return ResourceManager.GetString("FileChoosing", resourceCulture);
            }
        }
        
        public static string FileCorrupted {
            get {
                return ResourceManager.GetString("FileCorrupted", resourceCulture);
            }
        }
        
        public static string FileDialog_AllSupportedFiles {
            get {
                return ResourceManager.GetString("FileDialog_AllSupportedFiles", resourceCulture);
            }
        }
        
        public static string FileDialog_FunctionBlockFiles {
            get {
                return ResourceManager.GetString("FileDialog_FunctionBlockFiles", resourceCulture);
            }
        }
        
        public static string FileDialog_FunctionFiles {
            get {
                return ResourceManager.GetString("FileDialog_FunctionFiles", resourceCulture);
            }
        }
        
        public static string FilesBuilding {
            get {
                return ResourceManager.GetString("FilesBuilding", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap FindUsages_16 {
            get {
                object obj = ResourceManager.GetObject("FindUsages_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string FirmwareFileIsMissingInPackage {
            get {
                return ResourceManager.GetString("FirmwareFileIsMissingInPackage", resourceCulture);
            }
        }
        
        public static string FirmwareFileReadingError {
            get {
                return ResourceManager.GetString("FirmwareFileReadingError", resourceCulture);
            }
        }
        
        public static string FirmwareLoadingWasCancelled {
            get {
                return ResourceManager.GetString("FirmwareLoadingWasCancelled", resourceCulture);
            }
        }
        
        public static string FirmwareNotFound {
            get {
                return ResourceManager.GetString("FirmwareNotFound", resourceCulture);
            }
        }
        
        public static string FirmwarePagesAtLeastOne {
            get {
                return ResourceManager.GetString("FirmwarePagesAtLeastOne", resourceCulture);
            }
        }
        
        public static string FirmwareUpdateCheckInProgress {
            get {
                return ResourceManager.GetString("FirmwareUpdateCheckInProgress", resourceCulture);
            }
        }
        
        public static string FirmwareUpdateFailure {
            get {
                return ResourceManager.GetString("FirmwareUpdateFailure", resourceCulture);
            }
        }
        
        public static string FirmwareUpdateMessageOldDevices {
            get {
                return ResourceManager.GetString("FirmwareUpdateMessageOldDevices", resourceCulture);
            }
        }
        
        public static string FirmwareWritingOffileError {
            get {
                return ResourceManager.GetString("FirmwareWritingOffileError", resourceCulture);
            }
        }
        
        public static string FixMissingMacro {
            get {
                return ResourceManager.GetString("FixMissingMacro", resourceCulture);
            }
        }
        
        public static string FloatType {
            get {
                return ResourceManager.GetString("FloatType", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap FloatVariable_16 {
            get {
                object obj = ResourceManager.GetObject("FloatVariable_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Folders_16 {
            get {
                object obj = ResourceManager.GetObject("Folders_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string FragmentSizeIsTooBig {
            get {
                return ResourceManager.GetString("FragmentSizeIsTooBig", resourceCulture);
            }
        }
        
        public static string FunctionBlock {
            get {
                return ResourceManager.GetString("FunctionBlock", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap FunctionBlockSt_16 {
            get {
                object obj = ResourceManager.GetObject("FunctionBlockSt_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap FunctionSt_16 {
            get {
                object obj = ResourceManager.GetObject("FunctionSt_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap FxStCreate_24 {
            get {
                object obj = ResourceManager.GetObject("FxStCreate_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string GoToUsage {
            get {
                return ResourceManager.GetString("GoToUsage", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap GoToUsages_16 {
            get {
                object obj = ResourceManager.GetObject("GoToUsages_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string GroupNameTrigger {
            get {
                return ResourceManager.GetString("GroupNameTrigger", resourceCulture);
            }
        }
        
        public static string HasPassword {
            get {
                return ResourceManager.GetString("HasPassword", resourceCulture);
            }
        }
        
        public static string HasWrittenWrongValue {
            get {
                return ResourceManager.GetString("HasWrittenWrongValue", resourceCulture);
            }
        }
        
        public static string HasWrittenWrongVersionValue {
            get {
                return ResourceManager.GetString("HasWrittenWrongVersionValue", resourceCulture);
            }
        }
        
        public static string ImageDoesNotHaveTimeFrames {
            get {
                return ResourceManager.GetString("ImageDoesNotHaveTimeFrames", resourceCulture);
            }
        }
        
        public static string ImportToLibraryFilter {
            get {
                return ResourceManager.GetString("ImportToLibraryFilter", resourceCulture);
            }
        }
        
        public static string ImportToLibraryTitle {
            get {
                return ResourceManager.GetString("ImportToLibraryTitle", resourceCulture);
            }
        }
        
        public static string Import_HigherApplicationVersionRequired {
            get {
                return ResourceManager.GetString("Import_HigherApplicationVersionRequired", resourceCulture);
            }
        }
        
        public static string InOutDescriptionCanNotBeDefined {
            get {
                return ResourceManager.GetString("InOutDescriptionCanNotBeDefined", resourceCulture);
            }
        }
        
        public static string InformationMessageUidIntersectionException {
            get {
                return ResourceManager.GetString("InformationMessageUidIntersectionException", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Information_16 {
            get {
                object obj = ResourceManager.GetObject("Information_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string InputName {
            get {
                return ResourceManager.GetString("InputName", resourceCulture);
            }
        }
        
        public static string InputNetworkVariable {
            get {
                return ResourceManager.GetString("InputNetworkVariable", resourceCulture);
            }
        }
        
        public static string InputOutputCreation {
            get {
                return ResourceManager.GetString("InputOutputCreation", resourceCulture);
            }
        }
        
        public static string InputType {
            get {
                return ResourceManager.GetString("InputType", resourceCulture);
            }
        }
        
        public static string InputTypeDescription {
            get {
                return ResourceManager.GetString("InputTypeDescription", resourceCulture);
            }
        }
        
        public static string Inputs {
            get {
                return ResourceManager.GetString("Inputs", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap IntegerVariable_16 {
            get {
                object obj = ResourceManager.GetObject("IntegerVariable_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Interface {
            get {
                return ResourceManager.GetString("Interface", resourceCulture);
            }
        }
        
        public static string InterfacesAndNetworkVariables {
            get {
                return ResourceManager.GetString("InterfacesAndNetworkVariables", resourceCulture);
            }
        }
        
        public static string Json_DockZoneDiscriminatorNotFound {
            get {
                return ResourceManager.GetString("Json_DockZoneDiscriminatorNotFound", resourceCulture);
            }
        }
        
        public static string Json_PrimitiveDiscriminatorNotFound {
            get {
                return ResourceManager.GetString("Json_PrimitiveDiscriminatorNotFound", resourceCulture);
            }
        }
        
        public static string Json_StMetaDataDiscriminatorNotFound {
            get {
                return ResourceManager.GetString("Json_StMetaDataDiscriminatorNotFound", resourceCulture);
            }
        }
        
        public static string Json_StProgramElementDiscriminatorNotFound {
            get {
                return ResourceManager.GetString("Json_StProgramElementDiscriminatorNotFound", resourceCulture);
            }
        }
        
        public static string KOhmUnit {
            get {
                return ResourceManager.GetString("KOhmUnit", resourceCulture);
            }
        }
        
        public static string KeyFileNotCreated {
            get {
                return ResourceManager.GetString("KeyFileNotCreated", resourceCulture);
            }
        }
        
        public static string KeyFileNotDefined {
            get {
                return ResourceManager.GetString("KeyFileNotDefined", resourceCulture);
            }
        }
        
        public static string KeyFileNotFound {
            get {
                return ResourceManager.GetString("KeyFileNotFound", resourceCulture);
            }
        }
        
        public static string KeyParameterDescription {
            get {
                return ResourceManager.GetString("KeyParameterDescription", resourceCulture);
            }
        }
        
        public static string LayerStateNotFound {
            get {
                return ResourceManager.GetString("LayerStateNotFound", resourceCulture);
            }
        }
        
        public static string LibraryContextMenu_ShowUsages {
            get {
                return ResourceManager.GetString("LibraryContextMenu_ShowUsages", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LibraryDetails_16 {
            get {
                object obj = ResourceManager.GetObject("LibraryDetails_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LibraryExportFileMissing {
            get {
                return ResourceManager.GetString("LibraryExportFileMissing", resourceCulture);
            }
        }
        
        public static string LibraryExportUnknownException {
            get {
                return ResourceManager.GetString("LibraryExportUnknownException", resourceCulture);
            }
        }
        
        public static string LibraryExportWriteError {
            get {
                return ResourceManager.GetString("LibraryExportWriteError", resourceCulture);
            }
        }
        
        public static string LibraryFileError {
            get {
                return ResourceManager.GetString("LibraryFileError", resourceCulture);
            }
        }
        
        public static string LibraryImportCopyException {
            get {
                return ResourceManager.GetString("LibraryImportCopyException", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LibraryList_16 {
            get {
                object obj = ResourceManager.GetObject("LibraryList_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LibraryTile_16 {
            get {
                object obj = ResourceManager.GetObject("LibraryTile_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LinkFileTemplateNotCreated {
            get {
                return ResourceManager.GetString("LinkFileTemplateNotCreated", resourceCulture);
            }
        }
        
        public static string LinksRestoring {
            get {
                return ResourceManager.GetString("LinksRestoring", resourceCulture);
            }
        }
        
        public static string LoadComponentToLocaLibraryError {
            get {
                return ResourceManager.GetString("LoadComponentToLocaLibraryError", resourceCulture);
            }
        }
        
        public static string LoadComponentToProjectLibraryError {
            get {
                return ResourceManager.GetString("LoadComponentToProjectLibraryError", resourceCulture);
            }
        }
        
        public static string LoadMissingMacroTemplate {
            get {
                return ResourceManager.GetString("LoadMissingMacroTemplate", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LoadToLibrary_16 {
            get {
                object obj = ResourceManager.GetObject("LoadToLibrary_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Lock_16 {
            get {
                object obj = ResourceManager.GetObject("Lock_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LogicContainerName {
            get {
                return ResourceManager.GetString("LogicContainerName", resourceCulture);
            }
        }
        
        public static string LogicFileNameMissing {
            get {
                return ResourceManager.GetString("LogicFileNameMissing", resourceCulture);
            }
        }
        
        public static string LogicFileTemplateNotCreated {
            get {
                return ResourceManager.GetString("LogicFileTemplateNotCreated", resourceCulture);
            }
        }
        
        public static string LongType {
            get {
                return ResourceManager.GetString("LongType", resourceCulture);
            }
        }
        
        public static string MacroAddInput {
            get {
                return ResourceManager.GetString("MacroAddInput", resourceCulture);
            }
        }
        
        public static string MacroAddOutput {
            get {
                return ResourceManager.GetString("MacroAddOutput", resourceCulture);
            }
        }
        
        public static string MacroConfigError {
            get {
                return ResourceManager.GetString("MacroConfigError", resourceCulture);
            }
        }
        
        public static string MacroConfigLoadingError {
            get {
                return ResourceManager.GetString("MacroConfigLoadingError", resourceCulture);
            }
        }
        
        public static string MacroExistsButModified {
            get {
                return ResourceManager.GetString("MacroExistsButModified", resourceCulture);
            }
        }
        
        public static string MacroFileMissing {
            get {
                return ResourceManager.GetString("MacroFileMissing", resourceCulture);
            }
        }
        
        public static string MacroFromSelectionText {
            get {
                return ResourceManager.GetString("MacroFromSelectionText", resourceCulture);
            }
        }
        
        public static string MacroInputRemoveError {
            get {
                return ResourceManager.GetString("MacroInputRemoveError", resourceCulture);
            }
        }
        
        public static string MacroLoadFail {
            get {
                return ResourceManager.GetString("MacroLoadFail", resourceCulture);
            }
        }
        
        public static string MacroLoadedToProject {
            get {
                return ResourceManager.GetString("MacroLoadedToProject", resourceCulture);
            }
        }
        
        public static string MacroNotDefined {
            get {
                return ResourceManager.GetString("MacroNotDefined", resourceCulture);
            }
        }
        
        public static string MacroNotSaved {
            get {
                return ResourceManager.GetString("MacroNotSaved", resourceCulture);
            }
        }
        
        public static string MacroOutputNotFound {
            get {
                return ResourceManager.GetString("MacroOutputNotFound", resourceCulture);
            }
        }
        
        public static string MacroOutputRemoveError {
            get {
                return ResourceManager.GetString("MacroOutputRemoveError", resourceCulture);
            }
        }
        
        public static string MacroPortNotFound {
            get {
                return ResourceManager.GetString("MacroPortNotFound", resourceCulture);
            }
        }
        
        public static string MacroTemplateNotFound {
            get {
                return ResourceManager.GetString("MacroTemplateNotFound", resourceCulture);
            }
        }
        
        public static string MacroTemplatesPaste {
            get {
                return ResourceManager.GetString("MacroTemplatesPaste", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Macro_16 {
            get {
                object obj = ResourceManager.GetObject("Macro_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Macroes {
            get {
                return ResourceManager.GetString("Macroes", resourceCulture);
            }
        }
        
        public static string MainView {
            get {
                return ResourceManager.GetString("MainView", resourceCulture);
            }
        }
        
        public static string Master {
            get {
                return ResourceManager.GetString("Master", resourceCulture);
            }
        }
        
        public static string MasterModbusError {
            get {
                return ResourceManager.GetString("MasterModbusError", resourceCulture);
            }
        }
        
        public static string Master_AllowedRequestCountWasExceeded {
            get {
                return ResourceManager.GetString("Master_AllowedRequestCountWasExceeded", resourceCulture);
            }
        }
        
        public static string MasterInputNumberMaskIsOutsideOfAllowedRange {
            get {
                return ResourceManager.GetString("MasterInputNumberMaskIsOutsideOfAllowedRange", resourceCulture);
            }
        }
        
        public static string OnlineMacroWasDisposed {
            get {
                return ResourceManager.GetString("OnlineMacroWasDisposed", resourceCulture);
            }
        }
        
        public static string ProgramWriteFailPasswordDoNotMatch {
            get {
                return ResourceManager.GetString("ProgramWriteFailPasswordDoNotMatch", resourceCulture);
            }
        }
        
        public static string RTRIG {
            get {
                return ResourceManager.GetString("RTRIG", resourceCulture);
            }
        }
        
        public static string RemoveSelectedReferences {
            get {
                return ResourceManager.GetString("RemoveSelectedReferences", resourceCulture);
            }
        }
        
        public static string String176 {
            get {
                return ResourceManager.GetString("String176", resourceCulture);
            }
        }
        
        public static string String195 {
            get {
                return ResourceManager.GetString("String195", resourceCulture);
            }
        }
        
        public static string String383 {
            get {
                return ResourceManager.GetString("String383", resourceCulture);
            }
        }
        
        public static string String476 {
            get {
                return ResourceManager.GetString("String476", resourceCulture);
            }
        }
        
        public static string String5 {
            get {
                return ResourceManager.GetString("String5", resourceCulture);
            }
        }
        
        public static string String50 {
            get {
                return ResourceManager.GetString("String50", resourceCulture);
            }
        }
        
        public static string String505 {
            get {
                return ResourceManager.GetString("String505", resourceCulture);
            }
        }
        
        public static string String506 {
            get {
                return ResourceManager.GetString("String506", resourceCulture);
            }
        }
        
        public static string String507 {
            get {
                return ResourceManager.GetString("String507", resourceCulture);
            }
        }
        
        public static string String508 {
            get {
                return ResourceManager.GetString("String508", resourceCulture);
            }
        }
        
        public static string String51 {
            get {
                return ResourceManager.GetString("String51", resourceCulture);
            }
        }
        
        public static string String513 {
            get {
                return ResourceManager.GetString("String513", resourceCulture);
            }
        }
        
        public static string String518 {
            get {
                return ResourceManager.GetString("String518", resourceCulture);
            }
        }
        
        public static string String520 {
            get {
                return ResourceManager.GetString("String520", resourceCulture);
            }
        }
        
        public static string String521 {
            get {
                return ResourceManager.GetString("String521", resourceCulture);
            }
        }
        
        public static string String525 {
            get {
                return ResourceManager.GetString("String525", resourceCulture);
            }
        }
        
        public static string String538 {
            get {
                return ResourceManager.GetString("String538", resourceCulture);
            }
        }
        
        public static string String539 {
            get {
                return ResourceManager.GetString("String539", resourceCulture);
            }
        }
        
        public static string String547 {
            get {
                return ResourceManager.GetString("String547", resourceCulture);
            }
        }
        
        public static string String548 {
            get {
                return ResourceManager.GetString("String548", resourceCulture);
            }
        }
        
        public static string String549 {
            get {
                return ResourceManager.GetString("String549", resourceCulture);
            }
        }
        
        public static string String56 {
            get {
                return ResourceManager.GetString("String56", resourceCulture);
            }
        }
        
        public static string String562 {
            get {
                return ResourceManager.GetString("String562", resourceCulture);
            }
        }
        
        public static string String563 {
            get {
                return ResourceManager.GetString("String563", resourceCulture);
            }
        }
        
        public static string String567 {
            get {
                return ResourceManager.GetString("String567", resourceCulture);
            }
        }
        
        public static string String568 {
            get {
                return ResourceManager.GetString("String568", resourceCulture);
            }
        }
        
        public static string String575 {
            get {
                return ResourceManager.GetString("String575", resourceCulture);
            }
        }
        
        public static string String576 {
            get {
                return ResourceManager.GetString("String576", resourceCulture);
            }
        }
        
        public static string String577 {
            get {
                return ResourceManager.GetString("String577", resourceCulture);
            }
        }
        
        public static string String579 {
            get {
                return ResourceManager.GetString("String579", resourceCulture);
            }
        }
        
        public static string String580 {
            get {
                return ResourceManager.GetString("String580", resourceCulture);
            }
        }
        
        public static string String581 {
            get {
                return ResourceManager.GetString("String581", resourceCulture);
            }
        }
        
        public static string String585 {
            get {
                return ResourceManager.GetString("String585", resourceCulture);
            }
        }
        
        public static string String586 {
            get {
                return ResourceManager.GetString("String586", resourceCulture);
            }
        }
        
        public static string String587 {
            get {
                return ResourceManager.GetString("String587", resourceCulture);
            }
        }
        
        public static string String599 {
            get {
                return ResourceManager.GetString("String599", resourceCulture);
            }
        }
        
        public static string String6 {
            get {
                return ResourceManager.GetString("String6", resourceCulture);
            }
        }
        
        public static string String605 {
            get {
                return ResourceManager.GetString("String605", resourceCulture);
            }
        }
        
        public static string String606 {
            get {
                return ResourceManager.GetString("String606", resourceCulture);
            }
        }
        
        public static string String607 {
            get {
                return ResourceManager.GetString("String607", resourceCulture);
            }
        }
        
        public static string String608 {
            get {
                return ResourceManager.GetString("String608", resourceCulture);
            }
        }
        
        public static string String609 {
            get {
                return ResourceManager.GetString("String609", resourceCulture);
            }
        }
        
        public static string String612 {
            get {
                return ResourceManager.GetString("String612", resourceCulture);
            }
        }
        
        public static string String624 {
            get {
                return ResourceManager.GetString("String624", resourceCulture);
            }
        }
        
        public static string String625 {
            get {
                return ResourceManager.GetString("String625", resourceCulture);
            }
        }
        
        public static string String626 {
            get {
                return ResourceManager.GetString("String626", resourceCulture);
            }
        }
        
        public static string String627 {
            get {
                return ResourceManager.GetString("String627", resourceCulture);
            }
        }
        
        public static string String628 {
            get {
                return ResourceManager.GetString("String628", resourceCulture);
            }
        }
        
        public static string String629 {
            get {
                return ResourceManager.GetString("String629", resourceCulture);
            }
        }
        
        public static string String63 {
            get {
                return ResourceManager.GetString("String63", resourceCulture);
            }
        }
        
        public static string String630 {
            get {
                return ResourceManager.GetString("String630", resourceCulture);
            }
        }
        
        public static string String631 {
            get {
                return ResourceManager.GetString("String631", resourceCulture);
            }
        }
        
        public static string String637 {
            get {
                return ResourceManager.GetString("String637", resourceCulture);
            }
        }
        
        public static string String638 {
            get {
                return ResourceManager.GetString("String638", resourceCulture);
            }
        }
        
        public static string String64 {
            get {
                return ResourceManager.GetString("String64", resourceCulture);
            }
        }
        
        public static string String641 {
            get {
                return ResourceManager.GetString("String641", resourceCulture);
            }
        }
        
        public static string String643 {
            get {
                return ResourceManager.GetString("String643", resourceCulture);
            }
        }
        
        public static string String644 {
            get {
                return ResourceManager.GetString("String644", resourceCulture);
            }
        }
        
        public static string String645 {
            get {
                return ResourceManager.GetString("String645", resourceCulture);
            }
        }
        
        public static string String646 {
            get {
                return ResourceManager.GetString("String646", resourceCulture);
            }
        }
        
        public static string String647 {
            get {
                return ResourceManager.GetString("String647", resourceCulture);
            }
        }
        
        public static string String648 {
            get {
                return ResourceManager.GetString("String648", resourceCulture);
            }
        }
        
        public static string String651 {
            get {
                return ResourceManager.GetString("String651", resourceCulture);
            }
        }
        
        public static string String653 {
            get {
                return ResourceManager.GetString("String653", resourceCulture);
            }
        }
        
        public static string String655 {
            get {
                return ResourceManager.GetString("String655", resourceCulture);
            }
        }
        
        public static string String656 {
            get {
                return ResourceManager.GetString("String656", resourceCulture);
            }
        }
        
        public static string String657 {
            get {
                return ResourceManager.GetString("String657", resourceCulture);
            }
        }
        
        public static string String665 {
            get {
                return ResourceManager.GetString("String665", resourceCulture);
            }
        }
        
        public static string String666 {
            get {
                return ResourceManager.GetString("String666", resourceCulture);
            }
        }
        
        public static string String667 {
            get {
                return ResourceManager.GetString("String667", resourceCulture);
            }
        }
        
        public static string String669 {
            get {
                return ResourceManager.GetString("String669", resourceCulture);
            }
        }
        
        public static string String674 {
            get {
                return ResourceManager.GetString("String674", resourceCulture);
            }
        }
        
        public static string String7 {
            get {
                return ResourceManager.GetString("String7", resourceCulture);
            }
        }
        
        public static string String96 {
            get {
                return ResourceManager.GetString("String96", resourceCulture);
            }
        }
        
        public static string String97 {
            get {
                return ResourceManager.GetString("String97", resourceCulture);
            }
        }
        
        public static string String98 {
            get {
                return ResourceManager.GetString("String98", resourceCulture);
            }
        }
        
        public static string String99 {
            get {
                return ResourceManager.GetString("String99", resourceCulture);
            }
        }
        
        public static string StringType {
            get {
                return ResourceManager.GetString("StringType", resourceCulture);
            }
        }
        
        public static string StringValueContainsSpace {
            get {
                return ResourceManager.GetString("StringValueContainsSpace", resourceCulture);
            }
        }
        
        public static string SynchronizeDateAndTimeWithComputer {
            get {
                return ResourceManager.GetString("SynchronizeDateAndTimeWithComputer", resourceCulture);
            }
        }
        
        public static string SystemFunctionBlockNotFound {
            get {
                return ResourceManager.GetString("SystemFunctionBlockNotFound", resourceCulture);
            }
        }
        
        public static string SystemRamPanelText {
            get {
                return ResourceManager.GetString("SystemRamPanelText", resourceCulture);
            }
        }
        
        public static string SystemRamToolTipMessage {
            get {
                return ResourceManager.GetString("SystemRamToolTipMessage", resourceCulture);
            }
        }
        
        public static string SystemRetainPanelText {
            get {
                return ResourceManager.GetString("SystemRetainPanelText", resourceCulture);
            }
        }
        
        public static string TextBlock {
            get {
                return ResourceManager.GetString("TextBlock", resourceCulture);
            }
        }
        
        public static string TextContainsMore32Symbols {
            get {
                return ResourceManager.GetString("TextContainsMore32Symbols", resourceCulture);
            }
        }
        
        public static string TextContainsMore8Symbols {
            get {
                return ResourceManager.GetString("TextContainsMore8Symbols", resourceCulture);
            }
        }
        
        public static string TimeContainerDescriptionMissing {
            get {
                return ResourceManager.GetString("TimeContainerDescriptionMissing", resourceCulture);
            }
        }
        
        public static string TitleProject {
            get {
                return ResourceManager.GetString("TitleProject", resourceCulture);
            }
        }
        
        public static string TriggerRS {
            get {
                return ResourceManager.GetString("TriggerRS", resourceCulture);
            }
        }
        
        public static string TriggerSR {
            get {
                return ResourceManager.GetString("TriggerSR", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string UidRangeExhaustedError {
            get {
                return ResourceManager.GetString("UidRangeExhaustedError", resourceCulture);
            }
        }
        
        public static string UnAutorizedDirectory {
            get {
                return ResourceManager.GetString("UnAutorizedDirectory", resourceCulture);
            }
        }
        
        public static string UnattachedMacroElement {
            get {
                return ResourceManager.GetString("UnattachedMacroElement", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Undo_16 {
            get {
                object obj = ResourceManager.GetObject("Undo_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Undo_24 {
            get {
                object obj = ResourceManager.GetObject("Undo_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        public static string VisualizationStyleFileMissing {
            get {
                return ResourceManager.GetString("VisualizationStyleFileMissing", resourceCulture);
            }
        }
        
        public static string VisualizationStyleLoadFail {
            get {
                return ResourceManager.GetString("VisualizationStyleLoadFail", resourceCulture);
            }
        }
        
        public static string VisualizationStyleLoadedToProject {
            get {
                return ResourceManager.GetString("VisualizationStyleLoadedToProject", resourceCulture);
            }
        }
        
        public static string VisualizationStyleModuleNotLoaded {
            get {
                return ResourceManager.GetString("VisualizationStyleModuleNotLoaded", resourceCulture);
            }
        }
        
        public static string VisualizationStyleNotSupported {
            get {
                return ResourceManager.GetString("VisualizationStyleNotSupported", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap _40 {
            get {
                object obj = ResourceManager.GetObject("_40", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string EditVariable {
            get {
                return ResourceManager.GetString("EditVariable", resourceCulture);
            }
        }
        
        public static string FileDialog_ProgramFiles {
            get {
                return ResourceManager.GetString("FileDialog_ProgramFiles", resourceCulture);
            }
        }
        
        public static string CsvImport_MissingColumns {
            get {
                return ResourceManager.GetString("CsvImport_MissingColumns", resourceCulture);
            }
        }
        
        public static string CsvImport_RegisterAddress {
            get {
                return ResourceManager.GetString("CsvImport_RegisterAddress", resourceCulture);
            }
        }
        
        public static string CsvImport_InRows {
            get {
                return ResourceManager.GetString("CsvImport_InRows", resourceCulture);
            }
        }
        
        public static string CsvImport_And {
            get {
                return ResourceManager.GetString("CsvImport_And", resourceCulture);
            }
        }
        
        public static string DefaultVariables {
            get {
                return ResourceManager.GetString("DefaultVariables", resourceCulture);
            }
        }
        
        public static string VariableTable_IsUsed {
            get {
                return ResourceManager.GetString("VariableTable_IsUsed", resourceCulture);
            }
        }
        
        public static string AlgorithmName {
            get {
                return ResourceManager.GetString("AlgorithmName", resourceCulture);
            }
        }
        
        public static string ProjectFile {
            get {
                return ResourceManager.GetString("ProjectFile", resourceCulture);
            }
        }
        
        public static string ProjectNotSaved {
            get {
                return ResourceManager.GetString("ProjectNotSaved", resourceCulture);
            }
        }
        
        public static string KeyFiles {
            get {
                return ResourceManager.GetString("KeyFiles", resourceCulture);
            }
        }
    }
}
