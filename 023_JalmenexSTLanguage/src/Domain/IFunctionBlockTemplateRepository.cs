/*
 * Persistence contract for function block templates, which are stored whole and then loaded or
 * removed by unique id.
 */
using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STLanguage.Domain
{
    public interface IFunctionBlockTemplateRepository
    {
        void Store(FunctionBlockTemplate fbTemplate);
        FunctionBlockTemplate LoadByUniqueId(string uniqueId);
        void Remove(string uniqueId);
    }
}
