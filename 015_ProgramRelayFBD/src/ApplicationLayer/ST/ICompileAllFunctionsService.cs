using ProgramRelayFBD.DomainLayer.ST;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    /// <summary>
    /// Компилирует все функции для схемы
    /// </summary>
    public interface ICompileAllFunctionsService
    {
        /// <summary>
        /// Компилирует все функции для схемы и сохраняет результат в переданный репозиторий
        /// </summary>
        /// <param name="generator"> Генератор, который содержит в себе схему </param>
        /// <param name="compiledFunctionRepo"> Репозитори, где следует сохранить результат </param>
        void Compile(Generator generator, ICompiledFunctionRepository compiledFunctionRepo);
    }
}
