using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
    public abstract partial class Element
    {
        /// <summary>
        /// Макрос, в документе которого стоит блок; у блока основной схемы - null.
        /// </summary>
        [NonSerialized]
        private Element _parent;

        /// <summary>
        /// Макрос, в документе которого стоит блок; у блока основной схемы - null.
        /// </summary>
        public Element Parent
        {
            get => _parent;
            set => _parent = value;
        }

        /// <summary>
        /// Макрос основной схемы, в который вложен блок; у блока основной схемы - null.
        /// </summary>
        public Element GetRootElement() => GetParentsToRoot().LastOrDefault();

        /// <summary>
        /// Путь от блока до макроса основной схемы: идентификаторы блока и макросов, в которые он
        /// вложен, начиная с самого блока.
        /// </summary>
        public NestedElementPath GetPathToRootElement()
        {
            return new NestedElementPath(new[] { this }.Concat(GetParentsToRoot()).Select(item => item.UniqueId));
        }

        private IEnumerable<Element> GetParentsToRoot()
        {
            for (var parent = _parent; parent != null; parent = parent.Parent)
                yield return parent;
        }

        /// <summary>
        /// Блок, к которому ведёт порт при анализе схемы; макрос отдаёт блоки своего документа.
        /// </summary>
        internal virtual Element GetElementFromPort(PortConnection port, IDrawingDocumentRepository drawingDocumentRepo, DataCompiler dataCompiler)
        {
            return GetElementFromPort(port);
        }

        /// <summary>
        /// Подключает к новым портам блока линии, которые были подключены к его прежним портам:
        /// номер прежнего порта, вилка линии и прежний порт.
        /// </summary>
        protected virtual void RestoreConnections(List<(int Index, NPlug Plug, PortConnection Connection)> connectors)
        {
            foreach (var (index, plug, _) in connectors)
            {
                var port = PortConnections.FirstOrDefault(item => item.Id == index);
                if (port != null)
                    plug.Connect(port);
            }
        }
    }
}
