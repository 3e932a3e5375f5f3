/*
 * Abstraction through which the domain obtains every expression analyzer to apply.
 */
using System.Collections.Generic;
using Jalmenex.STLanguage.Domain.Analyzers;
using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STLanguage.Domain
{
    public interface IExpressionAnalizerRepository
    {
        IEnumerable<IExpressionAnalizer> GetAllAnalizers();
    }
}
