using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.PresentationLayer;
using System.Windows.Forms;
using Nevron.Diagram;
using StringComparison = System.StringComparison;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates
{
    /// <summary>
    /// Состояние главной формы.
    /// Представляет собой основу паттерна "Состояние", который выбирает состояние функционала главной формы.
    /// </summary>
    public abstract class BaseMainFormState
    {
        /// <summary>
        /// Default no-op; a state overrides it only when it must react to a change of the active
        /// view.
        /// </summary>
        internal virtual void OnActiveViewChanged(IFormView formView)
        {
        }

        /// <summary>
        /// Выбирает состояние конструктора(симулятора логической схемы).
        /// </summary>
        /// <param name="form">Форма.</param>
        /// <returns>Задача выбора состояния конструктора(симулятора логической схемы).</returns>
        internal virtual Task HandleSwitchModeSimulator(Form1 form)
        {
            // Default does nothing and completes at once; only states that support the switch
            // override it.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Выбирает состояние включения онлайн-отладки.
        /// </summary>
        /// <param name="form1"> Форма.</param>
        internal virtual void HandleEnableOnlineDebugMode(IFormView form1)
        {
        }

        /// <summary>
        /// Выбирает состояние выключения(офлайн) онлайн-отладки.
        /// </summary>
        /// <param name="form1">Форма.</param>
        internal virtual void HandleDisableOnlineDebugMode(IFormView form1)
        {
        }

        /// <summary>
        /// Выбирает состояние элемента.
        /// </summary>
        /// <param name="grid">Грид свойств.</param>
        /// <param name="title">Заголовок(Имя типа) элемента.</param>
        /// <param name="obj">Элемент.</param>
        internal void HandleSelectProperty(PropertyGrid grid, string title, object obj)
        {
            var gridTitle = GetElementPropertyGridTitle(title);
            SelectProperty(grid, gridTitle, obj);
        }

        /// <summary>
        /// Выбирает состояние отсутствия выбора.
        /// </summary>
        /// <param name="form">Форма.</param>
        /// <returns>Задача выбора состояния отсутствия выбора.</returns>
        internal virtual Task ResetState(Form1 form)
        {
            // Same completed-task default as HandleSwitchModeSimulator.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Возвращает значение типа свойства элемента.
        /// </summary>
        /// <param name="title"> Базовый тип элемента.</param>
        /// <returns>Значение типа свойства элемента.</returns>
        internal string GetElementPropertyGridTitle(string title)
        {
            // The resource is a format string whose single placeholder receives the element type
            // name.
            return string.Format(Jalmenex.ExternalInterfaces.Properties.Resources.String5, title);
        }

        /// <summary>
        /// Выбирает свойства элемента для окна отображения свойств элементов.
        /// </summary>
        /// <param name="grid">Грид свойств.</param>
        /// <param name="title">Заголовок(Имя типа) элемента.</param>
        /// <param name="obj">Элемент.</param>
        protected static void SelectProperty(PropertyGrid grid, string title, object obj)
        {
            if (grid == null) throw new ArgumentNullException(nameof(grid));
            // Skipping when both object and title are unchanged avoids reselecting, which would
            // reset the grid's expansion and scroll.
            if (Equals(obj, grid.SelectedObject) && string.Equals(title, grid.Text, StringComparison.CurrentCulture))
                return;
            grid.SelectedObject = obj;
            grid.Text = title;
            // Reaches the non-public PropertyGrid view through reflection to set the splitter; the
            // null check keeps this a no-op if that field is absent.
            var field = grid.GetType().GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance)!;
            if (field != null)
            {
                var value = field.GetValue(grid)!;
                value.GetType().InvokeMember("MoveSplitterTo",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, value,
                    new object[] { 150 });
            }
        }

        /// <summary>
        /// Устанавливает активность библиотечного браузера элементов главной формы.
        /// </summary>
        /// <param name="enabled">true - доступен, false - не доступен.</param>
        /// <param name="form">Форма.</param>
        protected void SetLibraryBrowserEnabled(bool enabled, Form1 form)
        {
            // Each band's view is toggled, not the browser itself, so band headers stay usable
            // while elements cannot be dragged out.
            foreach (var libraryBrowserBand in form.libraryBrowser.Bands.Cast<NLibraryGroup>())
            {
                libraryBrowserBand.View.Enabled = enabled;
            }
        }
    }
}
