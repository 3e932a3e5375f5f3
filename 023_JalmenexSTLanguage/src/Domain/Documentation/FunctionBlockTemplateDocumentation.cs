/*
 * Immutable documentation of a function block template, holding a description, an author and a
 * group name, compared by value through those three properties.
 */
using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.STLanguage.Domain.Documentation
{
    public class FunctionBlockTemplateDocumentation : ValueObject<FunctionBlockTemplateDocumentation>
    {
        public string Description { get; }
        public string Author { get; }
        public string GroupName { get; }

        public FunctionBlockTemplateDocumentation(
            string description,
            string author,
            string groupName)
        {
            Description = description;
            Author = author;
            GroupName = groupName;
        }

        /// <summary>
        /// Uses empty strings rather than null, so every property of the empty instance is non-null
        /// and any two empty instances compare equal.
        /// </summary>
        internal static FunctionBlockTemplateDocumentation AsEmpty()
        {
            return new FunctionBlockTemplateDocumentation(string.Empty, string.Empty, string.Empty);
        }
        
        /// <summary>
        /// Only the values yielded here take part in equality, so a new property must be added here
        /// to affect comparison.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Description;
            yield return Author;
            yield return GroupName;
        }
    }
}
