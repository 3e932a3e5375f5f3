/*
 * Finds the expression analyzers by reflection over the assembly that declares
 * IExpressionAnalizer. Each is instantiated once into a static array that every repository
 * instance returns.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Analyzers;
using StParser.Expressions;

namespace Jalmenex.STLanguage.Infrastructure.Adapters
{
    public class ExpressionAnalizerRepository : IExpressionAnalizerRepository
    {
        private static readonly IReadOnlyCollection<IExpressionAnalizer> _analizers = InitializeAnalizers();

        public IEnumerable<IExpressionAnalizer> GetAllAnalizers()
        {
            return _analizers;
        }

        /// <summary>
        /// Creates each concrete implementing type except ExpressionTypeAnalizer with
        /// Activator.CreateInstance, so any new implementation in this assembly is picked up
        /// automatically. Each one needs a public parameterless constructor, or the static
        /// initialization fails. Interfaces count as abstract and are skipped.
        /// </summary>
        private static IReadOnlyCollection<IExpressionAnalizer> InitializeAnalizers()
        {
            return typeof(IExpressionAnalizer)
                .Assembly.GetTypes()
                .Where(t => typeof(IExpressionAnalizer).IsAssignableFrom(t))
                .Where(t => !t.IsAbstract)
                .Where(t => t != typeof(ExpressionTypeAnalizer))
                .Select(System.Activator.CreateInstance)
                .Cast<IExpressionAnalizer>()
                .ToArray();
        }
    }
}
