/*
 * Converts macro and project documents last saved by an application older than 3.0.0 by replacing
 * square brackets in standard variable names with curly braces. For each variable it renames, it
 * first retitles every variable reading or writing element whose title equals the old name, along
 * with that element's first ellipse text primitive, and only then renames the variable. The new
 * values are written through reflection on the Title, Text and Name properties.
 */
using System;
using System.Linq;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class RenameVariablesInDocumentVisitor : IDocumentStoreModelVisitor
    {
        /// <summary>
        /// Documents whose last changing version is this one or later are treated as already
        /// converted.
        /// </summary>
        private readonly Version _versionForbidSpecificCharactersInVariableNames;

        public RenameVariablesInDocumentVisitor()
        {
            _versionForbidSpecificCharactersInVariableNames = new Version(3, 0, 0);
        }

        public void Visit(BaseDocumentStoreModel documentStoreModel)
        {
            if (documentStoreModel is MacroStoreModel macroStoreModel)
            {
                RenameVariablesInDocument(macroStoreModel.DocumentModel);
            }
            else if (documentStoreModel is ProjectDocumentStoreModel projectDocumentStoreModel)
            {
                RenameVariablesInDocument(projectDocumentStoreModel.DocumentModel);
            }
        }

        private void RenameVariablesInDocument(DrawingDocumentStoreModel documentStoreModel)
        {
            if (FindLastChangingAppVersion(documentStoreModel))
            {
                return;
            }

            // ToArray fixes the list before any renaming, because renaming changes the Name this
            // filter tests.
            var variables = documentStoreModel.Variables.OfType<StandardVariableStoreModel>()
                .Where(variable => IsVariableNameWrong(variable.Name)).ToArray();

            if (variables.Length == 0)
            {
                return;
            }

            foreach (var variable in variables)
            {
                var variableName = CorrectName(variable.Name);

                // Union removes an element model reached through both element kinds, so it is
                // renamed once. The match uses variable.Name, which still holds the old name here.
                var elements = documentStoreModel.Elements.OfType<VariableWritingElementStoreModel>()
                    .Select(element => element.ElementModel)
                    .Union(
                        documentStoreModel.Elements.OfType<VariableReadingElementStoreModel>()
                            .Select(element => element.ElementModel))
                    .Where(element => element.Title.Equals(variable.Name));

                foreach (var element in elements)
                {
                    // For a variable "A[1]", an element titled "A[1]" gets the title "A{1}". If
                    // the property is not found, the ?. skips the write silently.
                    typeof(ElementStoreModel).GetProperty("Title")?.SetValue(element, variableName);
                    var textPrimitiveStoreModel = element.Primitives
                        .OfType<EllipseTextPrimitiveStoreModel>().Select(item => item.TextModel).FirstOrDefault();
                    if (textPrimitiveStoreModel is not null)
                    {
                        typeof(TextPrimitiveStoreModel).GetProperty("Text")
                            ?.SetValue(textPrimitiveStoreModel, variableName);
                    }
                }

                // The variable is renamed only after its elements, so the title match above
                // compares against the old name.
                typeof(StandardVariableStoreModel).GetProperty("Name")?.SetValue(variable, variableName);
            }
        }

        private bool FindLastChangingAppVersion(DrawingDocumentStoreModel documentStoreModel)
        {
            // A null version counts as older, so the document is converted. An unparsable string
            // makes Version throw. "3.0" parses with an undefined build and compares below 3.0.0,
            // so it is converted too.
            return documentStoreModel.LastChangingApplicationVersion is not null &&
                   new Version(documentStoreModel.LastChangingApplicationVersion) >=
                   _versionForbidSpecificCharactersInVariableNames;
        }

        private static bool IsVariableNameWrong(string variableName)
        {
            // Only square brackets mark a name for renaming.
            return variableName.Contains('[') || variableName.Contains(']');
        }

        private static string CorrectName(string variableName)
        {
            // Each "[" becomes "{" and each "]" becomes "}", so "X[0]" becomes "X{0}".
            return variableName.Replace('[', '{').Replace(']', '}');
        }
    }
}
