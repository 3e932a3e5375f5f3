/*
 * Documentation for a function: a description, an author, a group name, a description of its
 * single output, per-variable names and descriptions, and a password string. It has the same shape
 * as FunctionBlockDocumentation plus the output description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages
{
    public class FunctionDocumentation
    {
        public Guid FunctionUniqueId { get; }
        public string Description { get; }
        public string Author { get; }
        public string GroupName { get; }

        public string OutputDescription { get; }
        public IReadOnlyList<string> VariableNames { get; }

        public IReadOnlyList<string> VariableDescriptions {  get; }

        public string Password { get; }

        /// <summary>
        /// The output description comes directly after the group name, and the password comes last,
        /// after both lists.
        /// </summary>
        public FunctionDocumentation(Guid functionUniqueId,
            string description, string author, string groupName, string outputDescription,
            IEnumerable<string> variableNames,
            IEnumerable<string> variableDescriptions,
            string password)
        {
            this.FunctionUniqueId = functionUniqueId;
            this.Description = description;
            this.Author = author;
            this.GroupName = groupName;
            this.OutputDescription = outputDescription;
            // Names and descriptions go into separate arrays, and nothing ties their lengths
            // together; a null for either throws ArgumentNullException.
            this.VariableNames = variableNames.ToArray();
            this.VariableDescriptions = variableDescriptions.ToArray();
            this.Password = password;
        }
    }
}
