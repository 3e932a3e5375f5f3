namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Представитель прогресса длительной операции: текст, текущее и наибольшее значения.
    /// </summary>
    public interface IProgressPresenter : IProgress<int>
    {
        int Value { get; }

        string Text { get; set; }

        int MaxValue { get; set; }

        bool IsMarqueStyle { get; set; }

        bool ProgressVisibled { get; set; }

        /// <summary>
        /// Сбрасывает значение в ноль и задает новые текст и наибольшее значение.
        /// </summary>
        void Reset(string text, int maxValue);
    }
}
