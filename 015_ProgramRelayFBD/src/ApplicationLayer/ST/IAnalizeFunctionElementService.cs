using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    /// <summary>
    /// Анализирует элемент, содержащий функцию с языке ST
    /// </summary>
    public interface IAnalizeFunctionElementService
    {
        /// <summary>
        /// Анализирует элемент, содержащий функцию с языке ST, и сохраняет результат в репозиторий
        /// </summary>
        /// <param name="element"> Элемент для анализа </param>
        /// <param name="program"> Симулятор </param>
        /// <param name="compiledFunctionRepository"> Репозиторий, куда следует сохранить результат </param>
        void Analize(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepository);

        /// <summary>
        /// Анализирует элемент, содержащий функцию с языке ST, и сохраняет результат в репозиторий с перегененированым стеком виртуальной машины
        /// </summary>
        /// <param name="element"> Элемент для анализа </param>
        /// <param name="program"> Симулятор </param>
        /// <param name="compiledFunctionRepo"> Репозиторий, куда следует сохранить результат </param>
        void AnalizeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepo);
    }
}
