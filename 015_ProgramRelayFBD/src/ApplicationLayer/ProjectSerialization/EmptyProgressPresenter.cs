using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Имитация представителя прогресса.
    /// Необходимо для частичного снижения запутанности в коде, вместо неаккуратных проверок на null
    /// или любых других проверок.
    ///
    /// Внутри не содержит никакой логики.
    /// </summary>
    public sealed class EmptyProgressPresenter : IProgressPresenter
    {
        public void Report(int value)
        {
        }

        public int Value => 0;
        public void Reset(string text, int maxValue)
        {
        }
        public string Text { get; set; }
        public int MaxValue { get; set; }
        public bool IsMarqueStyle { get; set; }
        public bool ProgressVisibled { get; set; }
    }
}
