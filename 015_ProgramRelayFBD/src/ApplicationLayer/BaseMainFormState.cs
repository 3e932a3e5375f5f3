using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.Messages.Events;
using ProgramRelayFBD.InfrastructureLayer.MessageBus;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer
{

    /// <summary>
    /// Базовое состояние главного окна
    /// </summary>
    /// <remarks>
    /// Содержит пустые реализации по умолчанию
    /// Все остальные состояния главного окна наследуют <see cref="BaseMainFormState"/>
    /// </remarks>
    public abstract class BaseMainFormState
    {
        #region Реализации по умолчанию

        /// <summary>
        /// Реализация по умолчанию для события обновления прографммы
        /// </summary>
        /// <param name="formView"><see cref="IFormView"/>, в котором происходит запуск/остановика программы</param>
        internal virtual void HandleUpdateProgram(IFormView formView)
        {

        }

        /// <summary>
        /// Реализация по умолчанию для события переключения в режим симулятора
        /// </summary>
        /// <param name="form"><see cref="Form1"/>, в котором происходит выбор симулятора</param>
        internal virtual Task HandleSwitchModeSimulator(Form1 form)
        {
            // The no-op default returns an already completed task, so callers can await every
            // state alike.
            return TaskEx.FromResult(false);
        }

        /// <summary>
        /// Реализация по умолчанию для включения режима онлайн отладки
        /// </summary>
        /// <param name="form1"><see cref="IFormView"/>, содержащий <see cref="Form1"/></param>
        internal virtual void HandleEnableOnlineDebugMode(IFormView form1)
        {


        }

        /// <summary>
        /// Реализация по умолчанию для выключения режима онлайн отладки
        /// </summary>
        /// <param name="form1"><see cref="IFormView"/>, содержащий <see cref="Form1"/></param>
        internal virtual void HandleDisableOnlineDebugMode(IFormView form1)
        {

        }

        /// <summary>
        /// Реализация по умолчанию для выбора свойств в PropertyGrid
        /// </summary>
        /// <param name="grid">PropertyGrid</param>
        /// <param name="title">Заголовок свойств</param>
        /// <param name="obj">Отображаемые объект</param>
        internal virtual void HandleSelectProperty(PropertyGrid grid, String title, Object obj)
        {

        }

        /// <inheritdoc cref="IClientController.ResetState"/>
        internal virtual Task ResetState(Form1 form)
        {
            return TaskEx.FromResult(false);
        }

        #endregion

        /// <summary>
        /// Подготовить заголовок для PropertyGrid
        /// </summary>
        /// <param name="title">Заголовок</param>
        /// <returns>Строка PropertyGrid, содержащая заголовок</returns>
        internal string GetElementPropertyGridTitle(string title)
        {
            return string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.String5, title);
        }

        /// <summary>
        /// Выбрать отображаемый объект в PropertyGrid
        /// </summary>
        /// <param name="grid">PropertyGrid, в котором надо выбрать свойства</param>
        /// <param name="title">Заголовок свойств</param>
        /// <param name="obj">Объект, свойства которого надо отобразить</param>
        /// <remarks>
        /// В режиме онлайн отладки размер PropertyGrid'а сужается до минимума, и если компилинтельная программа содержит более одного ФБ,
        /// то при выборе ФБ, отличающегося от первого, свойства этого ФБ не будут видны, так как отображаются не полностью.
        /// Данный метод решает эту проблему сдвигая разделитель между легендами и значениями в свойствах ФБ
        /// </remarks>
        protected static void SelectProperty(PropertyGrid grid, String title, Object obj)
        {

            // The grid is dereferenced below, so a null grid fails early with the parameter name.
            if (grid == null)
            {
                throw new ArgumentNullException(nameof(grid));
            }

            // The same object under a different title is still a new selection. This is the case
            // where one block is reached from another point of the program.
            if (Object.Equals(obj, grid.SelectedObject) &&
                String.Equals(title, grid.Text, StringComparison.CurrentCulture))
            {
                return; //обрабатываем событие на выбор объекта, только если C# объекты различны или имя элемента различно (выбран тот же блок, но из разной точки программы)
            }
            // The object is set before the title, and the splitter is moved only after both have
            // changed.
            grid.SelectedObject = obj;
            grid.Text = title;
            // The splitter is reached through the grid's non-public "gridView" field by
            // reflection. If the field is absent, the null checks skip the move instead of
            // throwing.
            object gridView = grid.GetType().GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(grid);
            // Moving the splitter to 150 pixels keeps the values column visible when the grid is
            // narrowed to its minimum in online debugging.
            gridView?.GetType().InvokeMember("MoveSplitterTo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic |
                                                               System.Reflection.BindingFlags.InvokeMethod, null, gridView, new object[] { 150 });
        }

        /// <summary>
        /// Enables or disables every group view of the library browser together, so blocks can't be
        /// dragged from a partly locked library.
        /// </summary>
        protected void SetLibraryBrowserEnabled(bool enabled, Form1 form)
        {
            // Cast assumes every band is an NLibraryGroup. Any other band type throws
            // InvalidCastException.
            foreach (NLibraryGroup group in form.libraryBrowser.Bands.Cast<NLibraryGroup>())
            {
                group.View.Enabled = enabled;
            }
        }
    }
}
