/*
 * Exposes a NetworkVariableInfo as editable table-row properties. Each setter ignores unchanged or
 * unparsable input, writes the new value into the variable or its model, and sets IsModified.
 * Type, register and bit changes also raise AddressChanged. A type change that existing references
 * cannot accept opens a reference editor first.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD
{
    /// <summary>
    ///     Декоратор для строки таблицы сетевых переменных прибора: адрес и бит берутся из модели
    ///     переменной устройства
    /// </summary>
    public sealed class NetworkVariableDecorator : VariableInfoBaseDecorator
    {
        private readonly NetworkVariableInfo _infoVariable;
        private readonly IVariableReferenceService _variableReferenceService;
        /// <summary>
        /// The window the reference editor is shown over when a type change is blocked.
        /// </summary>
        private readonly IWin32Window _owner;

        /// <summary>
        ///     После смены типа, регистра или бита
        /// </summary>
        public event EventHandler AddressChanged;

        public NetworkVariableDecorator(NetworkVariableInfo infoVariable, IVariableReferenceService variableReferenceService, IWin32Window owner)
        {
            _infoVariable = infoVariable ?? throw new ArgumentNullException(nameof(infoVariable));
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
                // Through this setter, unchanged names and blank or whitespace names are dropped
                // silently, so the variable cannot be renamed to empty here.
                if (string.Equals(_infoVariable.NameVariable, value, StringComparison.CurrentCulture) || string.IsNullOrWhiteSpace(value))
                    return;
                _infoVariable.NameVariable = value;
                // The name-changed notification goes out before IsModified is set.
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
                // When some references reject the new type, the user is offered to remove them,
                // and the editor lists only those references. The check is repeated afterwards
                // because the user may keep some, in which case the type stays as it was.
                if (!_infoVariable.CanChangeVariableType(value))
                {
                    _variableReferenceService.Edit(_infoVariable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences,
                        _owner, reference => !reference.CanChangeVariableType(value));
                    if (!_infoVariable.CanChangeVariableType(value))
                        return;
                }

                _infoVariable.TypeVariable = value;
                IsModified = true;
                // Listeners are told only after the new type has been written.
                AddressChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsRetain
        {
            get => _infoVariable.IsRetain;
            set
            {
                if (_infoVariable.IsRetain == value)
                    return;
                _infoVariable.IsRetain = value;
                IsModified = true;
            }
        }

        public string AddressRegisterString
        {
            get => _infoVariable.AddressRegister.ToString(CultureInfo.InvariantCulture);
            set
            {
                // Input that is not a plain unsigned integer in the invariant culture, such as
                // "-1" or "1.5", is ignored, as is the current register. A new value goes into the
                // model, which AddressRegister reads back.
                if (!uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var register)
                    || register == _infoVariable.AddressRegister)
                    return;
                _infoVariable.VariableModel.Register = register;
                IsModified = true;
                AddressChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string AddressBitString
        {
            get => _infoVariable.AddressBit.ToString(CultureInfo.InvariantCulture);
            set
            {
                // The same rule holds for the bit: "3" sets bit 3, while a non-number or the
                // current bit leaves everything unchanged.
                if (!uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var bit)
                    || bit == _infoVariable.AddressBit)
                    return;
                _infoVariable.VariableModel.Bit = bit;
                IsModified = true;
                AddressChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows a resource text when the variable is used in the project, and the No text
        /// otherwise.
        /// </summary>
        public string IsUsedAsString =>
            _infoVariable.IsUsedInProject ? Properties.Resources.String175 : Properties.Resources.No;

        public string Comment
        {
            get => _infoVariable.Comment;
            set
            {
                // Null and empty count as different values here, so setting an empty comment to
                // null still marks the row modified.
                if (string.Equals(_infoVariable.Comment, value, StringComparison.CurrentCulture))
                    return;
                _infoVariable.Comment = value;
                IsModified = true;
            }
        }
    }
}
