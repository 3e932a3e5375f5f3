/*
 * Indexes handlers by their TargetType and returns the one registered for a shape's exact runtime
 * type.
 */
using ProgramRelayFBD.DomainLayer.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    internal class ShapeValueClickHandlerResolver : IShapeValueClickHandlerResolver
    {
        private readonly Dictionary<Type, IShapeValueClickHandler> _handlersMap;

        public ShapeValueClickHandlerResolver(IEnumerable<IShapeValueClickHandler> handlers)
        {
            // ToDictionary throws if two handlers report the same TargetType.
            _handlersMap = handlers.ToDictionary(
                handler => handler.TargetType,
                handler => handler);
        }

        public IShapeValueClickHandler Resolve(ShapeValue shape)
        {
            // The lookup uses the exact type, so a subclass of a registered type finds no handler
            // and throws.
            if(!_handlersMap.TryGetValue(shape.GetType(), out var handler))
            {
                throw new InvalidOperationException();
            }

            return handler;
        }
    }
}
