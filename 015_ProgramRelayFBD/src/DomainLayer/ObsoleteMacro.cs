/*
 * Holds a fixed view of a Macro as a macro document. The unique id, last-update id, document name
 * and active-layer nodes are read once in the constructor and returned unchanged afterwards. The
 * nodes are stored as the sequence the macro returned, not copied here.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class ObsoleteMacro : IMacroDocument
    {
        private readonly Guid _uniqueId;
        private readonly Guid _idLastUpdating;
        private readonly string _name;

        private readonly IEnumerable<NDiagramElement> _nodes;

        public Guid UniqueId => _uniqueId;

        public string DocumentName => _name;

        public Guid IdLastUpdating => _idLastUpdating;

        public ObsoleteMacro(Macro newMacro)
        {
            _uniqueId = newMacro.UniqueId;
            _idLastUpdating = newMacro.IdLastUpdating;
            _name = newMacro.DocumentName;
            _nodes = newMacro.GetActiveLayerNodes();
        }

        public IEnumerable<NDiagramElement> GetActiveLayerNodes()
        {
            return _nodes;
        }
    }
}
