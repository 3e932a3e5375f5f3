/*
 * Keeps function block templates in memory, keyed by their source file id. Store adds or replaces
 * a template, LoadByUniqueId returns null for an unknown id, and Remove ignores one.
 */
using System.Collections.Generic;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STEditor.Infrastructure.Adapters
{
    class FunctionBlockTemplateRepository : IFunctionBlockTemplateRepository
    {
        readonly Dictionary<string, FunctionBlockTemplate> _functionBlockTemplates;

        public FunctionBlockTemplateRepository()
        {
            _functionBlockTemplates = new Dictionary<string, FunctionBlockTemplate>();
        }

        public void Store(FunctionBlockTemplate fbTemplate)
        {
            // Indexer assignment replaces any template already stored under the same id instead of
            // throwing.
            _functionBlockTemplates[fbTemplate.SourceFileId] = fbTemplate;
        }

        public FunctionBlockTemplate LoadByUniqueId(string uniqueId)
        {
            if (_functionBlockTemplates.TryGetValue(uniqueId, out var fBTemplate))
            {
                return fBTemplate;
            }
            return null;
        }

        public void Remove(string uniqueId)
        {
            _functionBlockTemplates.Remove(uniqueId);
        }
    }
}
