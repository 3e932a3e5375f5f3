/*
 * Creates device parameters for modules and elements by wrapping its arguments in a new Parameter.
 * The two overloads differ only in passing an explicit read-only flag.
 */
using System;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Создает параметры прибора для модулей и элементов.
    /// </summary>
    public sealed class DeviceParameterFactory : IDeviceParameterFactory
    {
        public IParameter Create(string name, Type type, int index, string description = null)
        {
            return new Parameter(name, type, index, description);
        }

        public IParameter Create(string name, Type type, int index, string description, bool readOnly)
        {
            return new Parameter(name, type, index, description, readOnly);
        }
    }
}
