/*
 * Holds the four documentation texts of a function as an immutable value object.
 * GetEqualityAttributes yields all four texts as the attributes that the ValueObject base
 * compares.
 */
using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.STLanguage.Domain.Documentation
{
    /// <summary>
    /// Value object: like the function block documentation, with the text for the function's
    /// single output.
    /// </summary>
    public class FunctionDocumentation : ValueObject<FunctionDocumentation>
    {
        public string Description { get; }
        public string Author { get; }
        public string GroupName { get; }
        public string OutputDescription { get; }

        public FunctionDocumentation(
            string description,
            string author,
            string groupName,
            string outputDescription)
        {
            Description = description;
            Author = author;
            GroupName = groupName;
            OutputDescription = outputDescription;
        }

        /// <summary>
        /// Every text is an empty string rather than null.
        /// </summary>
        internal static FunctionDocumentation AsEmpty()
        {
            return new FunctionDocumentation(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// A property added to the class but not yielded here is left out of equality.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Description;
            yield return Author;
            yield return GroupName;
            yield return OutputDescription;
        }
    }
}
