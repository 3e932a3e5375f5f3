using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD
{
    /// <summary>
    ///     Базовый декоратор для строки таблицы переменных, определенных в памяти
    /// </summary>
    public abstract class BaseRamVariableInfoDecorator : VariableInfoBaseDecorator
    {
        #region Поля

        protected readonly BaseVariableInfo _infoVariable;

        protected readonly NDataGridView _dataGrid;

        protected readonly IVariableReferenceService _variableReferenceService;

        #endregion

        /// <summary>
        ///     Перед сменой имени; отмена оставляет прежнее имя
        /// </summary>
        public event EventHandler<CancelableEventArgs<string>> NameVariableChanging;

        /// <summary>
        ///     После смены типа переменной
        /// </summary>
        public event EventHandler TypeChanged;

        protected BaseRamVariableInfoDecorator(BaseVariableInfo info,
            NDataGridView dataGrid,
            IVariableReferenceService variableReferenceService)
        {
            _infoVariable = info;
            _dataGrid = dataGrid;
            _variableReferenceService = variableReferenceService;
        }

        #region Свойства

        [Browsable(false)]
        public override BaseVariableInfo InfoVariable => _infoVariable;

        public abstract string NameVariable { get; set; }

        public abstract VariableType TypeVariable { get; set; }

        public abstract bool IsRetain { get; set; }

        public abstract object DefaultValue { get; set; }

        public abstract string IsUsedAsString { get; }

        public abstract string Comment { get; set; }

        #endregion

        protected bool OnNameVariableChanging(string newName)
        {
            var args = new CancelableEventArgs<string>(newName);
            NameVariableChanging?.Invoke(this, args);
            return !args.Cancel;
        }

        protected void NotifyVariableTypeChanged() => TypeChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        ///     Квадратные скобки означают индекс элемента массива, в имени их нет
        /// </summary>
        protected static string RemoveForbiddenCharactersFromName(string name) =>
            new string(name.Where(item => item != '[' && item != ']').ToArray()).Trim();

        /// <summary>
        ///     Ссылки, которые не принимают новый тип, пользователь удаляет сам; иначе тип не меняется
        /// </summary>
        protected bool CanChangeVariableInfoType(VariableType newType, IVariableReferenceService variableReferenceService, NDataGridView dataGrid)
        {
            if (_infoVariable.CanChangeVariableType(newType))
            {
                return true;
            }

            variableReferenceService.Edit(_infoVariable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences,
                dataGrid.FindForm(), reference => !reference.CanChangeVariableType(newType));

            return _infoVariable.CanChangeVariableType(newType);
        }

        /// <summary>
        ///     Ссылки извне программы (устройства, контейнеры, визуализация) не допускают сохранения
        ///     переменной в памяти; пользователь удаляет их сам, иначе признак не меняется
        /// </summary>
        protected bool CanSetRetain(IVariableReferenceService variableReferenceService, NDataGridView dataGrid)
        {
            if (_infoVariable.IsRetain || _infoVariable.GetReferences().All(reference => reference.IsInternal()))
            {
                return true;
            }

            variableReferenceService.Edit(_infoVariable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences,
                dataGrid.FindForm(), reference => reference.IsExternal());

            return _infoVariable.GetReferences().All(reference => reference.IsInternal());
        }
    }
}
