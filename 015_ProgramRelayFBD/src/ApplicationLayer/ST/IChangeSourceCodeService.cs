namespace ProgramRelayFBD.ApplicationLayer.ST
{
    /// <summary>
    /// Сервис изменения исходного кода функции или функционального блока
    /// </summary>
    public interface IChangeSourceCodeService
    {
        /// <summary>
        /// Изменяет объявления имени функции в исходном коде функции
        /// </summary>
        /// <param name="sourceCode">Исходный код функции</param>
        /// <param name="oldName">Старое имя функции</param>
        /// <param name="newName">Новое имя функции</param>
        /// <returns>Обновленный исходный код</returns>
        string ChangeFunctionName(string sourceCode, string oldName, string newName);

        /// <summary>
        /// Изменяет объявления имени типа функционального блока в исходном коде функционального блока
        /// </summary>
        /// <param name="sourceCode">Исходный код функционального блока</param>
        /// <param name="oldName">Старое имя типа функционального блока</param>
        /// <param name="newName">Новое имя типа функционального блока</param>
        /// <returns>Обновленный исходный код</returns>
        string ChangeFunctionBlockTypeName(string sourceCode, string oldName, string newName);
    }
}
