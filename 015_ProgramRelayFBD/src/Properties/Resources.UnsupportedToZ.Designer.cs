namespace ProgramRelayFBD.Properties {
    public partial class Resources {
        
        /// <summary>
        ///     Looks up a localized string similar to Не выбран компонент для которого определено данное действие..
        /// </summary>
        public static string UnsupportedComponentPopupMessage {
            get {
                return ResourceManager.GetString("UnsupportedComponentPopupMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Обновление ПО.
        /// </summary>
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Update_16 {
            get {
                object obj = ResourceManager.GetObject("Update_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap UpdateAnimation_16 {
            get {
                object obj = ResourceManager.GetObject("UpdateAnimation_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string UpdateFirmwarePromptMessage {
            get {
                return ResourceManager.GetString("UpdateFirmwarePromptMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Обновление.
        /// </summary>
        public static string UpdateName {
            get {
                return ResourceManager.GetString("UpdateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Updater_16 {
            get {
                object obj = ResourceManager.GetObject("Updater_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string UpdateStComponentError {
            get {
                return ResourceManager.GetString("UpdateStComponentError", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Использования для такого имени не существует.
        /// </summary>
        public static string UsageNotExist {
            get {
                return ResourceManager.GetString("UsageNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Использование функциональных блоков.
        /// </summary>
        public static string Usages_StFunctionBlocks {
            get {
                return ResourceManager.GetString("Usages_StFunctionBlocks", resourceCulture);
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to Использование функчий.
        /// </summary>
        public static string Usages_StFunctions {
            get {
                return ResourceManager.GetString("Usages_StFunctions", resourceCulture);
            }
        }

        /// <summary>
        ///     Looks up a localized string similar to Диск.
        /// </summary>
        public static string UseDisk {
            get {
                return ResourceManager.GetString("UseDisk", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Загрузка пользовательской программы отменена.
        /// </summary>
        public static string UserProgramLoadingWasCanceled {
            get {
                return ResourceManager.GetString("UserProgramLoadingWasCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Пользовательская программа не загружена в устройство.
        /// </summary>
        public static string UserProgramNotLoaded {
            get {
                return ResourceManager.GetString("UserProgramNotLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Программа не была скомпилирована. Невозможно осуществить запись пользовательской программы в устройство.
        /// </summary>
        public static string UserProgramWasNotCompiled {
            get {
                return ResourceManager.GetString("UserProgramWasNotCompiled", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to На запись пользовательской программа можно осуществить только при нулевых ошибках компиляции.
        /// </summary>
        public static string UserProgramWritingWithError {
            get {
                return ResourceManager.GetString("UserProgramWritingWithError", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Ошибка при распаковке измеряемого параметра, демонстрационные данные для параметра не будут получены.
        /// </summary>
        public static string UtilPacketNotExtracted {
            get {
                return ResourceManager.GetString("UtilPacketNotExtracted", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Пакет с измеряемыми параметрами не найден, демонстрационные данные для параметра не будут получены.
        /// </summary>
        public static string UtilPacketNotFound {
            get {
                return ResourceManager.GetString("UtilPacketNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Значение: {0} - {1} .
        /// </summary>
        public static string ValueAsBooleanString {
            get {
                return ResourceManager.GetString("ValueAsBooleanString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Значение: {0}.
        /// </summary>
        public static string ValueAsSingleString {
            get {
                return ResourceManager.GetString("ValueAsSingleString", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Значение не может быть пустым.
        /// </summary>
        public static string ValueCanNotEmpty {
            get {
                return ResourceManager.GetString("ValueCanNotEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Значение содержит недопустимые символы.
        /// </summary>
        public static string ValueContainsInvalidCharacters {
            get {
                return ResourceManager.GetString("ValueContainsInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}-{1}.
        /// </summary>
        public static string ValueRangeString {
            get {
                return ResourceManager.GetString("ValueRangeString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Значение не может быть меньше {0} и больше {1}.
        /// </summary>
        public static string ValueShouldBeInRange {
            get {
                return ResourceManager.GetString("ValueShouldBeInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Значение: {0}.
        /// </summary>
        public static string ValueString {
            get {
                return ResourceManager.GetString("ValueString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Переменная.
        /// </summary>
        public static string Variable {
            get {
                return ResourceManager.GetString("Variable", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Добавить подкаталог.
        /// </summary>
        public static string VariableCatalog_AddCatalog {
            get {
                return ResourceManager.GetString("VariableCatalog_AddCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Свернуть.
        /// </summary>
        public static string VariableCatalog_Collapse {
            get {
                return ResourceManager.GetString("VariableCatalog_Collapse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariableCatalog_Collapse_16 {
            get {
                object obj = ResourceManager.GetObject("VariableCatalog_Collapse_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Свернуть все.
        /// </summary>
        public static string VariableCatalog_CollapseCatalogs {
            get {
                return ResourceManager.GetString("VariableCatalog_CollapseCatalogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Удалить каталог.
        /// </summary>
        public static string VariableCatalog_DeleteCatalog {
            get {
                return ResourceManager.GetString("VariableCatalog_DeleteCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Дублировать.
        /// </summary>
        public static string VariableCatalog_Duplicate {
            get {
                return ResourceManager.GetString("VariableCatalog_Duplicate", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Создать копию каталога.
        /// </summary>
        public static string VariableCatalog_DuplicateCatalog {
            get {
                return ResourceManager.GetString("VariableCatalog_DuplicateCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Развернуть.
        /// </summary>
        public static string VariableCatalog_Expand {
            get {
                return ResourceManager.GetString("VariableCatalog_Expand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariableCatalog_Expand_16 {
            get {
                object obj = ResourceManager.GetObject("VariableCatalog_Expand_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Развернуть все.
        /// </summary>
        public static string VariableCatalog_ExpandCatalogs {
            get {
                return ResourceManager.GetString("VariableCatalog_ExpandCatalogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariableCatalog_Eye_16 {
            get {
                object obj = ResourceManager.GetObject("VariableCatalog_Eye_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariableCatalog_Eye_Close_16 {
            get {
                object obj = ResourceManager.GetObject("VariableCatalog_Eye_Close_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Выключить режим просмотра параметров.
        /// </summary>
        public static string VariableCatalog_ViewModeOff {
            get {
                return ResourceManager.GetString("VariableCatalog_ViewModeOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Включить режим просмотра параметров.
        /// </summary>
        public static string VariableCatalog_ViewModeOn {
            get {
                return ResourceManager.GetString("VariableCatalog_ViewModeOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Перейти в режим просмотра параметров.
        /// </summary>
        public static string VariableCatalog_ViewModeToolTip {
            get {
                return ResourceManager.GetString("VariableCatalog_ViewModeToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Не удалось скопировать каталог - каталог с именем {0} уже существует.
        /// </summary>
        public static string VariableCatalogSectionCopy {
            get {
                return ResourceManager.GetString("VariableCatalogSectionCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Не удалось создать каталог - каталог с именем {0} уже существует.
        /// </summary>
        public static string VariableCatalogSectionCreate {
            get {
                return ResourceManager.GetString("VariableCatalogSectionCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Перед удалением каталога рекомендуется перейти в режим редактирования параметров и убедиться что параметры не используются в программе.
        /// </summary>
        public static string VariableCatalogSectionDelete {
            get {
                return ResourceManager.GetString("VariableCatalogSectionDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Новый каталог.
        /// </summary>
        public static string VariableCatalogSectionName {
            get {
                return ResourceManager.GetString("VariableCatalogSectionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Не удалось вставить каталог - каталог с именем {0} уже существует.
        /// </summary>
        public static string VariableCatalogSectionPaste {
            get {
                return ResourceManager.GetString("VariableCatalogSectionPaste", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Новый подкаталог.
        /// </summary>
        public static string VariableCatalogSubSectionName {
            get {
                return ResourceManager.GetString("VariableCatalogSubSectionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Создание переменной.
        /// </summary>
        public static string VariableCreation {
            get {
                return ResourceManager.GetString("VariableCreation", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Пользовательская переменная.
        /// </summary>
        public static string VariableDefaultName {
            get {
                return ResourceManager.GetString("VariableDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Дескриптор, используемый для описания значения устройства, не определен.
        /// </summary>
        public static string VariableDescriptorNotDefined {
            get {
                return ResourceManager.GetString("VariableDescriptorNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to В общей коллекции внешних переменных с кодом {0} ({0:X}) нет.
        /// </summary>
        public static string VariableIdDoesNotExistInCollection {
            get {
                return ResourceManager.GetString("VariableIdDoesNotExistInCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Менеджер переменных#.
        /// </summary>
        public static string VariableManagerString {
            get {
                return ResourceManager.GetString("VariableManagerString", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Невозможно создать переменную, имя переменной и ее тип не известны.
        /// </summary>
        public static string VariableNameAndVariableTypeNotFound {
            get {
                return ResourceManager.GetString("VariableNameAndVariableTypeNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Длина переменной не должна превышать 200 символов.
        /// </summary>
        public static string VariableNameMustBeLess200Characters {
            get {
                return ResourceManager.GetString("VariableNameMustBeLess200Characters", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Variable_{0}.
        /// </summary>
        public static string VariableNameTemplate {
            get {
                return ResourceManager.GetString("VariableNameTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Не удалось добавить переменную.
        /// </summary>
        public static string VariableNotAdded {
            get {
                return ResourceManager.GetString("VariableNotAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Переменная не найдена.
        /// </summary>
        public static string VariableNotFound {
            get {
                return ResourceManager.GetString("VariableNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Путь, указанный в поле {0}, не должен превышать 200 символов.
        /// </summary>
        public static string VariableParameterNameMustBeLess200Characters {
            get {
                return ResourceManager.GetString("VariableParameterNameMustBeLess200Characters", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Каталог, в котором перемещается или переименовывается переменная не существует.
        /// </summary>
        public static string VariableParentSectionNotExists {
            get {
                return ResourceManager.GetString("VariableParentSectionNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Вставить переменную.
        /// </summary>
        public static string VariablePaste {
            get {
                return ResourceManager.GetString("VariablePaste", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Элемент или переменная была удалена.
        /// </summary>
        public static string VariableReferenceNotFound {
            get {
                return ResourceManager.GetString("VariableReferenceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Элементы, ссылающиеся на переменную.
        /// </summary>
        public static string VariableReferencesListTitle {
            get {
                return ResourceManager.GetString("VariableReferencesListTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Переменная, удаляемая из программы, используется в следующих элементах и объектах:.
        /// </summary>
        public static string VariableRefsListText {
            get {
                return ResourceManager.GetString("VariableRefsListText", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Переменная {0} используется в программе. Удалите следующие элементы перед удалением переменной:.
        /// </summary>
        public static string VariableRefsRemovingText {
            get {
                return ResourceManager.GetString("VariableRefsRemovingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Переменные.
        /// </summary>
        public static string Variables {
            get {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Не удалось добавить переменные.
        /// </summary>
        public static string VariablesCanNotAddToTable {
            get {
                return ResourceManager.GetString("VariablesCanNotAddToTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Переменная не найдена.
        /// </summary>
        public static string VariableSearchNotFound {
            get {
                return ResourceManager.GetString("VariableSearchNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Каталогом {0} удаляются также {1} вложенных каталогов.
        /// </summary>
        public static string VariableSectionContainsChildren {
            get {
                return ResourceManager.GetString("VariableSectionContainsChildren", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to {0} переменная будет перемещена в корневой.
        /// </summary>
        public static string VariableSectionContainsVarLink {
            get {
                return ResourceManager.GetString("VariableSectionContainsVarLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to {0} переменных будут перемещены в корневой каталог.
        /// </summary>
        public static string VariableSectionContainsVarLinks {
            get {
                return ResourceManager.GetString("VariableSectionContainsVarLinks", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Заполните название каталога.
        /// </summary>
        public static string VariableSectionNameCanNotBeEmpty {
            get {
                return ResourceManager.GetString("VariableSectionNameCanNotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to В каталоге с именем {0} уже есть каталог или переменная с таким именем.
        /// </summary>
        public static string VariableSectionNameIntersection {
            get {
                return ResourceManager.GetString("VariableSectionNameIntersection", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to В каталоге нет переменной с именем {0}.
        /// </summary>
        public static string VariableSectionNotContainsVarLink {
            get {
                return ResourceManager.GetString("VariableSectionNotContainsVarLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Каталог с таким путем не существует.
        /// </summary>
        public static string VariableSectionNotExists {
            get {
                return ResourceManager.GetString("VariableSectionNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Имя переменной уже используется.
        /// </summary>
        public static string VariablesHaveSameNames {
            get {
                return ResourceManager.GetString("VariablesHaveSameNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkReading_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkReading_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkReading_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkReading_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkWriting_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkWriting_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkWriting_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkWriting_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Менеджер переменных.
        /// </summary>
        public static string VariablesPanel {
            get {
                return ResourceManager.GetString("VariablesPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesReading_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesReading_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesReading_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesReading_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesTable_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesTable_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesTable_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesTable_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesWriting_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesWriting_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesWriting_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesWriting_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Признак архивации.
        /// </summary>
        public static string VariableTable_Archivable {
            get {
                return ResourceManager.GetString("VariableTable_Archivable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Начальное значение индекса должно быть меньше конечного.
        /// </summary>
        public static string VariableTable_ArrayEndMustBeLessThenStart {
            get {
                return ResourceManager.GetString("VariableTable_ArrayEndMustBeLessThenStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Длина массива не должна превышать 99999.
        /// </summary>
        public static string VariableTable_ArrayLengthIsMoreThanPermitted {
            get {
                return ResourceManager.GetString("VariableTable_ArrayLengthIsMoreThanPermitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Для переменных типа массив нельзя установить 2-мерный адрес.
        /// </summary>
        public static string VariableTable_ArrayMustBeOneDimensional {
            get {
                return ResourceManager.GetString("VariableTable_ArrayMustBeOneDimensional", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Начальное и конечное значения индексов массива должны находиться в интервале [0,99999].
        /// </summary>
        public static string VariableTable_ArrayStartOrEndIndexMustBeInRange {
            get {
                return ResourceManager.GetString("VariableTable_ArrayStartOrEndIndexMustBeInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Двоичное.
        /// </summary>
        public static string VariableTable_BinaryMappingType {
            get {
                return ResourceManager.GetString("VariableTable_BinaryMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Каталог.
        /// </summary>
        public static string VariableTable_CatalogPath {
            get {
                return ResourceManager.GetString("VariableTable_CatalogPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Версия контейнера.
        /// </summary>
        public static string VariableTable_ContainerVersion {
            get {
                return ResourceManager.GetString("VariableTable_ContainerVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Десятичное.
        /// </summary>
        public static string VariableTable_DecimalMappingType {
            get {
                return ResourceManager.GetString("VariableTable_DecimalMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Начальное значение вне диапазона.
        /// </summary>
        public static string VariableTable_DefaultValueInInvalidRange {
            get {
                return ResourceManager.GetString("VariableTable_DefaultValueInInvalidRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Значение по умолчанию дожно быть больше минимального допустимого значения {0}.
        /// </summary>
        public static string VariableTable_DefaultValueLessMinimum {
            get {
                return ResourceManager.GetString("VariableTable_DefaultValueLessMinimum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Значение по умолчанию должно быть меньше максимального допустимого значения {0}.
        /// </summary>
        public static string VariableTable_DefaultValueMoreMaximum {
            get {
                return ResourceManager.GetString("VariableTable_DefaultValueMoreMaximum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Признак редактируемости.
        /// </summary>
        public static string VariableTable_EditableByNetwork {
            get {
                return ResourceManager.GetString("VariableTable_EditableByNetwork", resourceCulture);
            }
        }
        
        public static string VariableTable_EditableNoValue {
            get {
                return ResourceManager.GetString("VariableTable_EditableNoValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Редактируемые.
        /// </summary>
        public static string VariableTable_EditableYesValue {
            get {
                return ResourceManager.GetString("VariableTable_EditableYesValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Список значений.
        /// </summary>
        public static string VariableTable_EnumMappingType {
            get {
                return ResourceManager.GetString("VariableTable_EnumMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Длина строки {1} во входной строке {0} превышает предельно допустимое значение {2}.
        /// </summary>
        public static string VariableTable_EnumValueLengthRange {
            get {
                return ResourceManager.GetString("VariableTable_EnumValueLengthRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Значения по перечислению.
        /// </summary>
        public static string VariableTable_EnumValues {
            get {
                return ResourceManager.GetString("VariableTable_EnumValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Строка должна содержать значения, разделенные символом «;».
        /// </summary>
        public static string VariableTable_EnumValuesDescription {
            get {
                return ResourceManager.GetString("VariableTable_EnumValuesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Шестнадцатиричное.
        /// </summary>
        public static string VariableTable_HexMappingType {
            get {
                return ResourceManager.GetString("VariableTable_HexMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Загрузка сетевых переменных из csv файла.
        /// </summary>
        public static string VariableTable_ImportNetworkVariablesFromCsv {
            get {
                return ResourceManager.GetString("VariableTable_ImportNetworkVariablesFromCsv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Загрузка стандартных переменных из csv файла.
        /// </summary>
        public static string VariableTable_ImportStandartVariablesFromCsv {
            get {
                return ResourceManager.GetString("VariableTable_ImportStandartVariablesFromCsv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Скрытое.
        /// </summary>
        public static string VariableTable_InvisibleValue {
            get {
                return ResourceManager.GetString("VariableTable_InvisibleValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Указывает, разрешено ли производить архивирование, т.е. запись переменных в Журнал.
        /// </summary>
        public static string VariableTable_MappingParameterArchivableDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterArchivableDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Указывает, разрешено ли редактировать значение переменной с компьютера.
        /// </summary>
        public static string VariableTable_MappingParameterEditableDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterEditableDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Определяет тип, которым интерпретируется прочитанное с устройства значение переменной.
        /// </summary>
        public static string VariableTable_MappingParameterMappingTypeDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterMappingTypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Максимальное допустимое значение.
        /// </summary>
        public static string VariableTable_MappingParameterMaximumDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterMaximumDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Минимальное допустимое значение.
        /// </summary>
        public static string VariableTable_MappingParameterMinimumDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterMinimumDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Длина имени не должна превышать 128 символов.
        /// </summary>
        public static string VariableTable_MappingParameterNameDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterNameDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Путь.
        /// </summary>
        public static string VariableTable_MappingParameterPath {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Разрешено использовать только символы \, /, a-z, A-Z, 0-9, знаки подчеркивания и пробелы. Последовательность двух символов «\» не допускается. Путь не должен начинаться с символа «\».
        /// </summary>
        public static string VariableTable_MappingParameterPathDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterPathDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Указывает, следует ли выводить переменную на индикатор устройства.
        /// </summary>
        public static string VariableTable_MappingParameterVisibleDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterVisibleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Тип переменной.
        /// </summary>
        public static string VariableTable_MappingType {
            get {
                return ResourceManager.GetString("VariableTable_MappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Максимальное допустимое значение.
        /// </summary>
        public static string VariableTable_MaximumValue {
            get {
                return ResourceManager.GetString("VariableTable_MaximumValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Мета-тип переменной.
        /// </summary>
        public static string VariableTable_MetaTypeName {
            get {
                return ResourceManager.GetString("VariableTable_MetaTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Минимальное допустимое значение.
        /// </summary>
        public static string VariableTable_MinimumValue {
            get {
                return ResourceManager.GetString("VariableTable_MinimumValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Длина переменной не должна превышать 200 символов.
        /// </summary>
        public static string VariableTable_NameLengthRange {
            get {
                return ResourceManager.GetString("VariableTable_NameLengthRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Имя параметра.
        /// </summary>
        public static string VariableTable_ParameterName {
            get {
                return ResourceManager.GetString("VariableTable_ParameterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Путь ко входной переменной не может быть пустым.
        /// </summary>
        public static string VariableTable_ParameterPathCanNotBeEmptyString {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathCanNotBeEmptyString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Последовательность \\ не допускается.
        /// </summary>
        public static string VariableTable_ParameterPathCanNotContainTwoBackslashInRow {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathCanNotContainTwoBackslashInRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Путь не должен начинаться с символа \.
        /// </summary>
        public static string VariableTable_ParameterPathCanNotStartWithBackslash {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathCanNotStartWithBackslash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Длина пути указанного в поле {0} не должна превышать 200 символов.
        /// </summary>
        public static string VariableTable_ParameterPathLength {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Свойства переменной #.
        /// </summary>
        public static string VariableTable_VariableProperty {
            get {
                return ResourceManager.GetString("VariableTable_VariableProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Видимость на индикаторе устройства.
        /// </summary>
        public static string VariableTable_Visibility {
            get {
                return ResourceManager.GetString("VariableTable_Visibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Выводимая.
        /// </summary>
        public static string VariableTable_VisibleValue {
            get {
                return ResourceManager.GetString("VariableTable_VisibleValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [n..m,i..j] или [n..m,,i,j].
        /// </summary>
        public static string VariableTable_WrongArrayRangeFormat {
            get {
                return ResourceManager.GetString("VariableTable_WrongArrayRangeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Тип переменной.
        /// </summary>
        public static string VariableType {
            get {
                return ResourceManager.GetString("VariableType", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Тип переменной {0} не определен.
        /// </summary>
        public static string VariableTypeNotDefined {
            get {
                return ResourceManager.GetString("VariableTypeNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Тип переменной {0} не поддерживает функцию {1}.
        /// </summary>
        public static string VariableTypeNotSupportModbusFunction {
            get {
                return ResourceManager.GetString("VariableTypeNotSupportModbusFunction", resourceCulture);
            }
        }
        
        public static string VariableValueWillBeRewritten {
            get {
                return ResourceManager.GetString("VariableValueWillBeRewritten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Объем используемого ОЗУ.
        /// </summary>
        public static string VisualizationRamPanelText {
            get {
                return ResourceManager.GetString("VisualizationRamPanelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Количество используемого ОЗУ по отношению ко всему.
        /// </summary>
        public static string VisualizationRamPanelToolTip {
            get {
                return ResourceManager.GetString("VisualizationRamPanelToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to В пользовательской программе используется {0} байт ОЗУ устройства {1} байт.
        /// </summary>
        public static string VisualizationRamToolTipMessage {
            get {
                return ResourceManager.GetString("VisualizationRamToolTipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Объем используемого VROM.
        /// </summary>
        public static string VisualizationResourcesRomPanelText {
            get {
                return ResourceManager.GetString("VisualizationResourcesRomPanelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Количество используемого VROM по отношению ко всему.
        /// </summary>
        public static string VisualizationResourcesRomPanelToolTip {
            get {
                return ResourceManager.GetString("VisualizationResourcesRomPanelToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to В пользовательской программе используется {0} байт VROM устройства {1} байт.
        /// </summary>
        public static string VisualizationResourcesRomToolTipMessage {
            get {
                return ResourceManager.GetString("VisualizationResourcesRomToolTipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Объем используемого ROM.
        /// </summary>
        public static string VisualizationRomPanelText {
            get {
                return ResourceManager.GetString("VisualizationRomPanelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Количество используемого ROM по отношению ко всему.
        /// </summary>
        public static string VisualizationRomPanelToolTip {
            get {
                return ResourceManager.GetString("VisualizationRomPanelToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to В пользовательской программе используется {0} байт ROM устройства {1} байт.
        /// </summary>
        public static string VisualizationRomToolTipMessage {
            get {
                return ResourceManager.GetString("VisualizationRomToolTipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to В.
        /// </summary>
        public static string VoltUnit {
            get {
                return ResourceManager.GetString("VoltUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Warning_32 {
            get {
                object obj = ResourceManager.GetObject("Warning_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Наблюдение.
        /// </summary>
        public static string Watch {
            get {
                return ResourceManager.GetString("Watch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Watch_16 {
            get {
                object obj = ResourceManager.GetObject("Watch_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Watch_24 {
            get {
                object obj = ResourceManager.GetObject("Watch_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Переменные.
        /// </summary>
        public static string WatchPanelTitle {
            get {
                return ResourceManager.GetString("WatchPanelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Хотите перезаписать защитный ключ?.
        /// </summary>
        public static string WouldLikeRewriteProtectionKey {
            get {
                return ResourceManager.GetString("WouldLikeRewriteProtectionKey", resourceCulture);
            }
        }
        
        public static string WouldLikeSetKeyProtect {
            get {
                return ResourceManager.GetString("WouldLikeSetKeyProtect", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Записывать дату и время в устройство.
        /// </summary>
        public static string WriteDateAndTimeToDevice {
            get {
                return ResourceManager.GetString("WriteDateAndTimeToDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Функция записи.
        /// </summary>
        public static string WriteFunction {
            get {
                return ResourceManager.GetString("WriteFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to Пароль для записи.
        /// </summary>
        public static string WritePassword {
            get {
                return ResourceManager.GetString("WritePassword", resourceCulture);
            }
        }
        
        public static string WriteTimeCorrect {
            get {
                return ResourceManager.GetString("WriteTimeCorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap WriteToFB_16 {
            get {
                object obj = ResourceManager.GetObject("WriteToFB_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap WriteToFB_24 {
            get {
                object obj = ResourceManager.GetObject("WriteToFB_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Конвертер индикации в дисплей не найден.
        /// </summary>
        public static string WriteToFbConverterNotFound {
            get {
                return ResourceManager.GetString("WriteToFbConverterNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Внешних переменных: {0}, из них сетевых: {1}.
        /// </summary>
        public static string WritingExternalReferencesMoreOne {
            get {
                return ResourceManager.GetString("WritingExternalReferencesMoreOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Версия данных в буфере обмена ({0}) не соответствует поддерживаемой ({1}).
        /// </summary>
        public static string WrongClipboardDataVersion {
            get {
                return ResourceManager.GetString("WrongClipboardDataVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to В ответе прибора {0} неверный формат номера версии прошивки, не соответствует схеме НХ.хх.
        /// </summary>
        public static string WrongDeviceFirmwareVersionFormat {
            get {
                return ResourceManager.GetString("WrongDeviceFirmwareVersionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Looks up a localized string similar to В ответе прибора {0} неверный порядковый номер (SEQ NO) команды отсутствия операции.
        /// </summary>
        public static string WrongNopCommandSequenceNumber {
            get {
                return ResourceManager.GetString("WrongNopCommandSequenceNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Пароль не соответствует записанному в устройстве.
        /// </summary>
        public static string WrongPassword {
            get {
                return ResourceManager.GetString("WrongPassword", resourceCulture);
            }
        }
        
        public static string WrongPasswordBold {
            get {
                return ResourceManager.GetString("WrongPasswordBold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Архив с образом HMI не найден.
        /// </summary>
        public static string ZippedDeviceImageNotFound {
            get {
                return ResourceManager.GetString("ZippedDeviceImageNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomIn_16 {
            get {
                object obj = ResourceManager.GetObject("ZoomIn_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomIn_24 {
            get {
                object obj = ResourceManager.GetObject("ZoomIn_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomOut_16 {
            get {
                object obj = ResourceManager.GetObject("ZoomOut_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomOut_24 {
            get {
                object obj = ResourceManager.GetObject("ZoomOut_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomReset_16 {
            get {
                object obj = ResourceManager.GetObject("ZoomReset_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomReset_24 {
            get {
                object obj = ResourceManager.GetObject("ZoomReset_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to String149.
        /// </summary>
        public static string String149 {
            get {
                return ResourceManager.GetString("String149", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to String461.
        /// </summary>
        public static string String461 {
            get {
                return ResourceManager.GetString("String461", resourceCulture);
            }
        }
    }
}
