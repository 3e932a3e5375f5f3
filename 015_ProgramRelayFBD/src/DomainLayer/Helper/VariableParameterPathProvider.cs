/*
 * Builds a backslash-separated path of section names from the top section down to the section that
 * lists the variable. For example, Root containing Inputs gives "Root\Inputs". It returns null
 * when no section lists the id. SingleOrDefault throws if more than one section does.
 */
using System;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal class VariableParameterPathProvider
    {
        private readonly IVariablesCatalog _variablesCatalog;

        public VariableParameterPathProvider(IVariablesCatalog variablesCatalog)
        {
            _variablesCatalog = variablesCatalog;
        }

        public string GetParameterPath(Guid variableUniqueId)
        {
            var path = new StringBuilder();
            for (var section =
                     _variablesCatalog
                         .GetSections(section => section.VariableIds.Contains(variableUniqueId))
                         .SingleOrDefault();
                 section != null;
                 section = section.Parent)
            {
                if (path.Length > 0)
                    path.Insert(0, '\\');
                // Walking upward through Parent, each name is inserted at the front, so the
                // outermost section ends up first.
                path.Insert(0, section.Name);
            }

            return path.Length > 0 ? path.ToString() : null;
        }
    }
}
