using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// Вариант сервиса работы с окном просмотра ссылок на переменную 
    /// </summary>
    public interface IVariableReferenceService
    {
        /// <summary>
        /// Показывает диалог отображения ссылок на переменную
        /// </summary>
        /// <param name="variableInfo"></param>
        /// <param name="displayedText">Отображаемое в поле значение. Может быть отображаемым именем блочного элемента или координатами</param>
        /// <param name="owner"></param>
        /// <returns></returns>
        DialogResult ShowVariableReferencesView(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner);
    }
}
