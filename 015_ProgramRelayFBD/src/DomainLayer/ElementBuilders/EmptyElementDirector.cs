using System.Collections.Generic;
using Nevron.Diagram;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders
{
    /// <summary>
    ///     Пустой директор, не создающий никакой контент для <see cref="Element" />
    /// </summary>
    public sealed class EmptyElementDirector : ElementBaseDirector
    {
        /// <summary>
        ///     Единственный экземпляр класса <see cref="EmptyElementDirector" />
        /// </summary>
        public static ElementBaseDirector Instance { get; } = new EmptyElementDirector();

        /// <summary>
        /// Private constructor: the shared Instance is the only object of this type.
        /// </summary>
        private EmptyElementDirector()
        {
        }

        protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
        {
            // Builds no primitives, so an element that uses this director gets no visual content.
            yield break;
        }
    }
}
