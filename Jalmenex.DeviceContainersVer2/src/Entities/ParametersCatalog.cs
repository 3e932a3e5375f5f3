/*
 * Holds a catalog's parameters and nested catalogs as lists copied at construction. The factory
 * passes lazy queries, so copying them here runs the parameter building at once, and later reads
 * return that fixed set.
 */
using System.Collections.Generic;

namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// A NODE_KAT of a container with the parameters and catalogs inside it.
    /// </summary>
    public sealed class ParametersCatalog
    {
        private readonly List<Parameter> _parameters;
        private readonly List<ParametersCatalog> _nestedCatalogs;

        internal ParametersCatalog(IEnumerable<Parameter> parameters, IEnumerable<ParametersCatalog> nestedCatalogs)
        {
            _parameters = new List<Parameter>(parameters);
            _nestedCatalogs = new List<ParametersCatalog>(nestedCatalogs);
        }

        public IEnumerable<Parameter> GetParameters() => _parameters;

        public IEnumerable<ParametersCatalog> GetNestedCatalogs() => _nestedCatalogs;
    }
}
