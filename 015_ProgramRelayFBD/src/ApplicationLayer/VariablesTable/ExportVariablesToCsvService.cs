/*
 * Writes variables to a CSV file: two header lines from the converter, then one line per variable
 * with its catalog section, in the order of the catalog's sections.
 * OrderVariablesByCatalogSections builds that order lazily, so it runs while the loop in
 * ExportToFile consumes it.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public sealed class ExportVariablesToCsvService<T> : IExportVariablesToCsvService<T> where T : BaseVariableInfo
    {
        readonly IVariablesToCsvConverter<T>  _variablesToCsvConverter;

        public ExportVariablesToCsvService( IVariablesToCsvConverter<T> variablesToCsvConverter)
        {
            _variablesToCsvConverter = variablesToCsvConverter ?? throw new ArgumentNullException(nameof(variablesToCsvConverter));
        }

        public void ExportToFile(IEnumerable<T> variables, IVariablesCatalog variablesCatalog, string fileName, ISaveToFileService saveFileService)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(_variablesToCsvConverter.Header);
            stringBuilder.AppendLine(_variablesToCsvConverter.HeaderDescription);

            foreach (var orderedVariable in OrderVariablesByCatalogSections(variables.ToArray(), variablesCatalog))
            {
                 stringBuilder.AppendLine(_variablesToCsvConverter.ConvertTo(orderedVariable, VariableMetaTypeExtensions.GetVariableCatalogSection(variablesCatalog, orderedVariable)));
            }

            saveFileService.SaveTextToFileAs(stringBuilder.ToString(), fileName, "csv", null);
        }
        private IEnumerable<T> OrderVariablesByCatalogSections(T[] variables, IVariablesCatalog variablesCatalog) 
        {

            var orderedByCatalogSectionsVarIds = new List<Guid>();

            // The meta type comes from the first variable only, and an empty list gives None.
            var variableMetaType = variables.FirstOrDefault()?.MetaType ?? VariableMetaType.None;

            // Only top-level sections are taken; the device filter uses the converter's DeviceId
            // when the converter is an IDeviceForCsvSource, and null otherwise.
            foreach (var s in variablesCatalog.GetSections(s => s.VariableMetaType == variableMetaType && s.Parent == null
                && s.DeviceId == (_variablesToCsvConverter as IDeviceForCsvSource)?.DeviceId) )
            {
                foreach (var children in  s.GetAllChildren(variablesCatalog, true))
                {
                    if (children.VariableIds != null)
                    {
                        orderedByCatalogSectionsVarIds.AddRange(children.VariableIds);
                    }
                }
            }

            // Variables linked to no section come first in input order, then the section ids
            // follow, and Union drops repeats. With variables a, b, c and sections listing c then
            // a, the order is b, c, a.
            orderedByCatalogSectionsVarIds = variables.Select(v=>v.UniqueId).Where(id=> orderedByCatalogSectionsVarIds.Contains(id) == false).Union(orderedByCatalogSectionsVarIds).ToList();

            // UniqueId values must be distinct, because ToDictionary throws on duplicates.
            var lookup = variables.ToDictionary(k => k.UniqueId, v => v);

            foreach (var orderedByCatalogSectionsVarId in orderedByCatalogSectionsVarIds) 
            {
                yield return lookup[orderedByCatalogSectionsVarId];
            }

            
        }


    }
}
