using System.Collections.Generic;
using System.ComponentModel;
using MVP;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    /// <summary>
    /// Базовая панель расширений, предоставляем возможность выводить/скрывать панель,
    /// получать список всех возможных близких переменных с переменной LinkVariable
    /// </summary>
    /// <seealso cref="MVP.BaseViewModel" />
    public abstract class ExtensionPanelPresenter : BaseViewModel, IValueSource
    {
        /// <summary>
        /// Panels start visible.
        /// </summary>
        private bool _isPanelVisible = true;
        /// <summary>
        /// Видна ли панель
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public bool IsPanelVisible 
        {
            get => _isPanelVisible;
            set
            {
                // Setting the same value raises no notification, so bindings are not refreshed for
                // nothing.
                if (_isPanelVisible == value) 
                    return;

                _isPanelVisible = value;
                this.OnPropertyChanged(nameof(IsPanelVisible));
            }
        }

        /// <summary>
        /// Передает вид панели
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public abstract ICustomTypeDescriptor SelectedItem { get; set; }

        /// <summary>
        /// Заголовок панели расширения переменной
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        public abstract string Title { get; }

        /// <summary>
        /// Была ли панель переменной уже открыта
        /// </summary>
        public bool WasOpened { get; set; }


        /// <summary>
        /// Возвращает имена всех возможных переменных для указанной переменной
        /// </summary>
        /// <returns>Список возможных переменных</returns>
        public abstract IEnumerable<string> GetAll();
    }
}
