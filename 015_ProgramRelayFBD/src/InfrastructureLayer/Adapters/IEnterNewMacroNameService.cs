using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Позволяет ввести новое имя для макроса
    /// </summary>
    public interface IEnterNewMacroNameService
    {
        /// <summary>
        /// Возвращает введённое новое имя макроса. При отмене - возвращает null
        /// </summary>
        public string Enter(IWin32Window owner);
    }
}
