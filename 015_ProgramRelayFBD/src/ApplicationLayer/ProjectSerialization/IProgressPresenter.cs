using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Представитель прогресса длительной операции: текст, текущее и наибольшее значения.
    /// </summary>
    public interface IProgressPresenter : IProgressHost<int>
    {
        string Text { get; set; }

        int MaxValue { get; set; }

        bool IsMarqueStyle { get; set; }

        bool ProgressVisibled { get; set; }
    }
}
