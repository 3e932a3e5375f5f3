using System;

namespace ProgramRelayFBD.DomainLayer.ST
{
    /// <summary>
    /// Репозиторий, содержащий в себе <see cref="CompiledFunction"/>
    /// </summary>
    public interface ICompiledFunctionRepository
    {
        /// <summary>
        /// Сохраняет <see cref="CompiledFunction"/> в репозиторий
        /// </summary>
        /// <param name="function">Функция, которую следует сохранить</param>
        void Store(CompiledFunction function);

        /// <summary>
        /// Получает <see cref="CompiledFunction"/> из репозитория
        /// </summary>
        /// <param name="functionId"> id функции, для которой следует найти <see cref="CompiledFunction"/> </param>
        /// <returns>Загруженная функцию, которая содержится в репозитории</returns>
        CompiledFunction LoadByUniqueId(Guid functionId);
    }
}
