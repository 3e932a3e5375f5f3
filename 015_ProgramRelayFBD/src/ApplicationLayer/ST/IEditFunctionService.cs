namespace ProgramRelayFBD.ApplicationLayer.ST
{
    /// <summary>
    /// Сервис, который редактирует функцию по её id
    /// </summary>
    public interface IEditFunctionService
    {
        /// <summary>
        /// Редактирует функцию по её id
        /// </summary>
        /// <param name="functionId"> id функции, которую следует редактировать</param>
        void EditByFunctionId(System.Guid functionId);
    }
}
