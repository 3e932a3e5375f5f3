/*
 * Remembers the last value entered for each shape value, keyed by its unique identifier, so shape
 * values with the same identifier share one entry.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class LastEnteredValueRepository<T> : ILastEnteredValueRepository<T>
    {
        private readonly Dictionary<Guid, T> _values = new Dictionary<Guid, T>();

        public void Store(ShapeValue shapeValue, T value) => _values[shapeValue.UniqueId] = value;

        /// <summary>
        /// Returns default of T, such as null or zero, when nothing is stored.
        /// </summary>
        public T Load(ShapeValue shapeValue) => _values.GetValueOrDefault(shapeValue.UniqueId);

        public void RemoveBy(ShapeValue value) => _values.Remove(value.UniqueId);
    }
}
