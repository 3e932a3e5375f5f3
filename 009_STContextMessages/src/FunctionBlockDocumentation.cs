/*
 * Documentation for a function block: a description, an author, a group name, per-variable names
 * and descriptions, and a password string. Unlike FunctionDocumentation, it has no output
 * description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class FunctionBlockDocumentation
    {
        public Guid FunctionBlockUniqueId { get; }
        public string Description { get; }
        public string Author { get; }
        public string GroupName { get; }
        public string Password { get; }
        public IReadOnlyList<string> VariableNames { get; }

        /// <summary>
        /// Kept as a separate list from VariableNames; nothing checks that the two lists have the
        /// same length.
        /// </summary>
        public IReadOnlyList<string> VariableDescriptions { get; }

        public FunctionBlockDocumentation(Guid functionBlockUId,
            string description, string author, string groupName,
            IEnumerable<string> variableNames,
            IEnumerable<string> variableDescriptions,
            string password)
        {
            this.FunctionBlockUniqueId = functionBlockUId;
            this.Description = description;
            this.Author = author;
            this.GroupName = groupName;
            // Both list arguments are required, because ToArray throws ArgumentNullException on
            // null; the string arguments accept any value, including null.
            this.VariableNames = variableNames.ToArray();
            this.VariableDescriptions = variableDescriptions.ToArray();
            this.Password = password;
        }
    }
}
