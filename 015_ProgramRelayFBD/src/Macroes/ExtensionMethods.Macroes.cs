/*
 * Finds cycles of nested macros by walking macro blocks depth first from a starting macro,
 * carrying the chain of ids and names visited. When a block deep in the walk refers back to the
 * starting macro by id, it throws RecursionInfiniteException with an HTML message naming that
 * chain. Validate turns the kind of a macro document into the matching exception.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD
{
    internal static partial class ExtensionMethods
    {
        /// <summary>
        /// Проверка рекурсии на наличие зацикливания
        /// </summary>
        public static void CheckMacroRecursion(this Macro document)
        {
            var ids = new List<(Guid, string)> { (document.UniqueId, document.DocumentName) };

            foreach (var item in document.ActiveLayer.Nodes.OfType<ElementMacro>())
            {
                CheckMacroRecursion(item.MacroDocument, document, ids);
            }
        }

        private static void CheckMacroRecursion(IMacroDocument childDocument, Jalmenex.General.Interfaces.IDocument verifiingDocument, IEnumerable<(Guid, string)> ids)
        {
            // Each call copies the chain, so sibling branches never see each other's entries.
            // Example: A holds B and B holds C, so the chain at C is [A, B, C].
            var values = new List<(Guid, string)>(ids) { (childDocument.UniqueId, childDocument.DocumentName) };

            foreach (var item in childDocument.GetActiveLayerNodes().OfType<ElementMacro>())
            {
                // The block's UniqueIdMacro is matched against the starting document's id, so only
                // cycles through that document are reported.
                if (item.UniqueIdMacro.Equals(verifiingDocument.UniqueId))
                {
                    throw new RecursionInfiniteException(GenerateRecursionMessage(values.Select(i => i.Item2), verifiingDocument.Title), verifiingDocument);
                }

                CheckMacroRecursion(item.MacroDocument, verifiingDocument, values);
            }
        }

        private static string GenerateRecursionMessage(IEnumerable<string> recursionChain, string title)
        {
            var sb = new StringBuilder();
            var chain = recursionChain.ToList();
            // The first name in the chain is argument {0} and the title is {1}, both passed
            // through ToHtml.
            sb.Append(string.Format("<b>{1}.</b><br/>" + Resources.String475 + Resources.String476 + "<br/>", chain.First().ToHtml(), title.ToHtml()));

            sb.Append($" <b>{Resources.String51} \"{chain.First()}\"</b> {Resources.Contains} ");

            for (var i = 1; i < chain.Count; i++)
            {
                sb.Append($"{Resources.String51} \"{chain.ElementAt(i)}\" {Resources.Contains} ");
            }

            // Ending with the first name again closes the loop, so A holding B holding C holding A
            // reads as A, B, C, A, with Resources.Contains between the names.
            sb.Append($"<b>{Resources.String51} \"{chain.First()}\"</b>");

            return sb.ToString();
        }

        /// <summary>
        /// Any other kind of document passes without an exception. Both messages are built from the
        /// document name.
        /// </summary>
        public static void Validate(this IMacroDocument document)
        {
            switch (document)
            {
                //проверить рекурсию
                case RecursiveMacro:
                    throw new RecursionInfiniteException();
                case ObsoleteMacro:
                    throw new ObsoleteMacroException(string.Format(Resources.ShouldReplaceModifiedMacro, document.DocumentName));
                case MissingMacro:
                    throw new MissingMacroTemplateException(string.Format(Resources.FixMissingMacro, document.DocumentName));
            }
        }
    }
}
