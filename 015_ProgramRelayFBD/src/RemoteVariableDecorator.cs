/*
 * Exposes one RemoteNetworkVariableInfo as an editable table row. Each property reads from the
 * variable or its VariableModel. Each setter ignores an unchanged or unusable value, writes the
 * new one, sets IsModified and, for most properties, raises a matching Changed event. Register and
 * bit edits arrive as text, are parsed in the invariant culture and first go through the
 * RegisterChanging or BitChanging subscribers, any of which can veto them. A type change that
 * existing references refuse opens the reference service, so the user can remove those references.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD
{
    /// <summary>
    ///     Декоратор для строки таблицы переменных удаленного устройства: адрес, бит и функции
    ///     чтения и записи берутся из модели переменной устройства
    /// </summary>
    public sealed class RemoteVariableDecorator : VariableInfoBaseDecorator
    {
        /// <summary>
        /// Wrapped variable; every property reads and writes it directly, so each accepted edit
        /// lands on the model at once.
        /// </summary>
        private readonly RemoteNetworkVariableInfo _infoVariable;
        private readonly IVariableReferenceService _variableReferenceService;
        /// <summary>
        /// Owner window for the reference editor that TypeVariable may open.
        /// </summary>
        private readonly IWin32Window _owner;

        /// <summary>
        /// Raised before the register is written, carrying the parsed new value; setting Cancel
        /// keeps the old register.
        /// </summary>
        public event EventHandler<CancelableEventArgs> RegisterChanging;
        public event EventHandler RegisterChanged;
        public event EventHandler<CancelableEventArgs> BitChanging;
        public event EventHandler BitChanged;
        public event EventHandler TypeChanged;
        public event EventHandler ReadFuncChanged;
        public event EventHandler WriteFuncChanged;

        public RemoteVariableDecorator(RemoteNetworkVariableInfo infoVariable, IVariableReferenceService variableReferenceService, IWin32Window owner)
        {
            _infoVariable = infoVariable;
            _variableReferenceService = variableReferenceService;
            _owner = owner;
        }

        [Browsable(false)]
        public override BaseVariableInfo InfoVariable => _infoVariable;

        public string NameVariable
        {
            get => _infoVariable.NameVariable;
            set
            {
                // An unchanged name, or an empty or blank one such as "  ", is dropped without
                // raising anything, so a name can never be cleared here.
                if (string.Equals(_infoVariable.NameVariable, value, StringComparison.CurrentCulture) || string.IsNullOrWhiteSpace(value))
                    return;
                _infoVariable.NameVariable = value;
                OnNameVariableChanged();
                IsModified = true;
            }
        }

        /// <summary>
        ///     Тип, который не принимают ссылки на переменную, пользователь может принять, удалив их
        /// </summary>
        public VariableType TypeVariable
        {
            get => _infoVariable.TypeVariable;
            set
            {
                if (_infoVariable.TypeVariable == value)
                    return;
                // When the variable cannot take the new type, the service edits its references
                // with a filter matching those that refuse the type. The check is repeated because
                // the user may remove only some references or none, and then the type stays as it
                // was.
                if (!_infoVariable.CanChangeVariableType(value))
                {
                    _variableReferenceService.Edit(_infoVariable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences,
                        _owner, reference => !reference.CanChangeVariableType(value));
                    if (!_infoVariable.CanChangeVariableType(value))
                        return;
                }

                // TypeChanged fires only after the type is stored, so handlers see the new value.
                _infoVariable.TypeVariable = value;
                IsModified = true;
                TypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     Адрес регистра; новое значение сначала проверяют подписчики RegisterChanging
        /// </summary>
        public string RegisterString
        {
            get => _infoVariable.VariableModel.Register.ToString(CultureInfo.InvariantCulture);
            set
            {
                // Text that is not a plain non-negative integer, such as "0x10" or "-1", is
                // silently ignored; surrounding spaces and a leading plus sign are allowed, so "
                // 12 " sets register 12.
                if (!uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var register)
                    || register == _infoVariable.VariableModel.Register || IsCancelled(RegisterChanging, register))
                    return;
                _infoVariable.VariableModel.Register = register;
                IsModified = true;
                RegisterChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string BitString
        {
            get => _infoVariable.VariableModel.Bit.ToString(CultureInfo.InvariantCulture);
            set
            {
                // Parsed and vetoed the same way as RegisterString, through BitChanging.
                if (!uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var bit)
                    || bit == _infoVariable.VariableModel.Bit || IsCancelled(BitChanging, bit))
                    return;
                _infoVariable.VariableModel.Bit = bit;
                IsModified = true;
                BitChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Rs485ReadFunction ReadFunction
        {
            get => _infoVariable.VariableModel.ReadFunction;
            set
            {
                if (_infoVariable.VariableModel.ReadFunction == value)
                    return;
                _infoVariable.VariableModel.ReadFunction = value;
                IsModified = true;
                ReadFuncChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Rs485WriteFunction WriteFunction
        {
            get => _infoVariable.VariableModel.WriteFunction;
            set
            {
                if (_infoVariable.VariableModel.WriteFunction == value)
                    return;
                _infoVariable.VariableModel.WriteFunction = value;
                IsModified = true;
                WriteFuncChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Text for the usage column, chosen from two resource strings by IsUsedInProject.
        /// </summary>
        public string IsUsedAsString =>
            _infoVariable.IsUsedInProject ? Properties.Resources.String175 : Properties.Resources.No;

        public string Comment
        {
            get => _infoVariable.Comment;
            set
            {
                // Unlike NameVariable, an empty comment is accepted.
                if (string.Equals(_infoVariable.Comment, value, StringComparison.CurrentCulture))
                    return;
                _infoVariable.Comment = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// Every subscriber receives the same args, so a later handler can overwrite the Cancel set
        /// by an earlier one; the value left after the last handler decides.
        /// </summary>
        private bool IsCancelled(EventHandler<CancelableEventArgs> handler, object newValue)
        {
            var args = new CancelableEventArgs(newValue);
            handler?.Invoke(this, args);
            return args.Cancel;
        }
    }
}
