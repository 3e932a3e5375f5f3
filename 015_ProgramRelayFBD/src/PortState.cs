namespace ProgramRelayFBD
{
    /// <summary>
    /// Переменные порта на одном проходе анализа схемы: временная переменная входа обратной
    /// связи, переменная повторного чтения выхода и запись значения выхода в нее.
    /// </summary>
    public sealed class PortState
    {
        public ElementVariable TemporaryVariable { get; set; }

        public ElementVariable LoadingVariable { get; set; }

        public ElementVariable StoreVariable { get; set; }
    }
}
