using System;
using MVP;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Представелитель для редактирования кнопки с помощью которой можно выбрать переменную для сигнала
    /// </summary>
    sealed class LabelButtonEditingPresenter : BaseViewModel, ILabelButtonEditingPresenter
    {
        private readonly IManagerVariables _managerVariables;
        private readonly BaseTablePagesFactory _tablePagesFactory;

        /// <summary>
        /// Starts as the empty placeholder, so Text can be read before any variable has been
        /// chosen.
        /// </summary>
        private Object _value = EmptyVariableInfo.Instance;

        public LabelButtonEditingPresenter(IManagerVariables managerVariables,
            BaseTablePagesFactory tablePagesFactory)
        {
            _managerVariables = managerVariables;
            _tablePagesFactory = tablePagesFactory;
        }

        /// <summary>
        /// Выбранная переменная, которыя при необходимости можно изменить методом SelectNewValue
        /// </summary>
        public Object Value
        {
            get { return _value; }
            set
            {
                // Equal values raise no change notification, which keeps bound views from
                // refreshing for nothing.
                if (Equals(_value, value))
                    return;

                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Текст на кнопке (имя выбранной переменной)
        /// </summary>
        public String Text
        {
            // Casts on every read: assigning Value anything that is not an IVariableDescriptor
            // makes this getter throw.
            get { return ((Jalmenex.ProgrammableRelay.IVariableDescriptor)_value).NameVariable; }
        }

        /// <summary>
        ///     Метод для выбора новой переменной (вызывается при нажатии кнопки)
        /// </summary>
        public void SelectNewValue()
        {
            VariableInfoBaseDecorator resultVariable;
            // If the selection is cancelled, the current value and its bindings stay untouched.
            if (!_managerVariables.SelectVariableFromCurrentDocument(null, _tablePagesFactory,
                out resultVariable, Resources.String419))
                return;

            // Writes the field directly, so the Equals check in the setter is skipped and "Value"
            // is raised even when the same variable is picked again.
            _value = resultVariable.InfoVariable;
            OnPropertyChanged("Value");
        }
    }
}
