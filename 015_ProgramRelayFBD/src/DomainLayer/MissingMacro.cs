/*
 * Builds a macro document from a macro element alone. The unique id and last-update id are taken
 * from the element's macro fields, and the document name is the element's title. The node list is
 * a new empty list created in the constructor and never filled, so readers of the active-layer
 * nodes get no diagram content, only the identity the element held.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Elements;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class MissingMacro : IMacroDocument
    {
        private readonly Guid _uniqueId;
        private readonly Guid _idLastUpdating;
        private readonly string _name;

        private readonly IEnumerable<NDiagramElement> _nodes;
        public Guid UniqueId => _uniqueId;
        public string DocumentName => _name;

        public Guid IdLastUpdating => _idLastUpdating;

        public MissingMacro(ElementMacro element)
        {
            _uniqueId = element.UniqueIdMacro;
            _idLastUpdating = element.MacroLastUpdatingId;
            _name = element.Title;
            _nodes = new List<NDiagramElement>();

        }

        public IEnumerable<NDiagramElement> GetActiveLayerNodes()
        {
            //Возвращаем пустую коллекцию
            return _nodes;
        }
    }
}
