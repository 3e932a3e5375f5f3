/*
 * Keeps the latest debug value for each online-debug pin shape, keyed by the shape object itself.
 */
using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class DebugValueRepository
    {
        public DebugValueRepository() => _elementDebugValues = new Dictionary<IOnlineDebugPinShape, DebugValue>();

        /// <summary>
        /// Indexer assignment replaces any earlier value for the same shape instead of throwing.
        /// </summary>
        public void Add(IOnlineDebugPinShape pinShape, DebugValue value) => _elementDebugValues[pinShape] = value;

        /// <summary>
        /// Returns null rather than throwing when the shape has no stored value.
        /// </summary>
        public DebugValue GetByPinShape(IOnlineDebugPinShape pinShape) 
            => _elementDebugValues.TryGetValue(pinShape, out var value) ? value : null;

        public void RemoveValue(IOnlineDebugPinShape pinShape) => _elementDebugValues.Remove(pinShape);

        private readonly Dictionary<IOnlineDebugPinShape, DebugValue> _elementDebugValues;
    }
}
