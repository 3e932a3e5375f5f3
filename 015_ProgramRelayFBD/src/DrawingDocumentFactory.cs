/*
 * Builds a DrawingDocument subtype by reflection, handing the device description to its
 * constructor and attaching the inputs/outputs factory when one is given.
 */
using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Factory для работы с <see cref="DrawingDocument"/>
    /// </summary>
    internal sealed class DrawingDocumentFactory
    {
        internal static T Create<T>(DeviceDescription description, InputsOutputsBaseFactory factoryIO = null)
            where T : DrawingDocument
        {
            // Activator needs T to have a public constructor taking a DeviceDescription, or this
            // throws at runtime.
            var result = (DrawingDocument) Activator.CreateInstance(typeof(T), description);
            if (factoryIO != null)
                result.SetInputsOutputsFactory(factoryIO);
            return (T) result;
        }
    }
}
