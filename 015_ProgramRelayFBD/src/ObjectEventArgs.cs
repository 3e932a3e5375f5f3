/*
 * Event argument classes carrying, respectively, a drawing document, a building element, an
 * arbitrary tag, or the stream, view and device description for a programming operation. In all
 * but two of them the values are fixed at construction.
 */
using System;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public class LibraryEventArgs : EventArgs
    {
        private DrawingDocument document;
        public DrawingDocument Drawing { get { return document; } }

        public LibraryEventArgs(DrawingDocument doc)
        {
            document = doc;
        }
    }

    public class SimulationEventArgs : EventArgs
    {
        private Jalmenex.Compiling.IBuildingElement element;
        /// <summary>
        /// The element getter is internal, so it can be read only from within this assembly.
        /// </summary>
        internal Jalmenex.Compiling.IBuildingElement Element { get { return element; } }

        public SimulationEventArgs(Jalmenex.Compiling.IBuildingElement element)
        {
            this.element = element;
        }
    }

    public class ObjectEventArgs : EventArgs
    {
        private object obj;
        /// <summary>
        /// Tag is settable and can be left null by the parameterless constructor, so a handler can
        /// supply a value after the event is raised.
        /// </summary>
        public object Tag { get { return obj; } set { obj = value; } }

        public ObjectEventArgs() { }

        public ObjectEventArgs(object tag)
        {
            obj = tag;
        }
    }

    public class ProgrammingDeviceEventArgs : EventArgs
    {
        private readonly System.IO.Stream stream;
        private readonly IProgrammingView form;
        private readonly DeviceDescription deviceDescription;
        /// <summary>
        /// Result is the only field handlers can write back, and it starts false.
        /// </summary>
        private bool result;

        public bool Result
        {
            get { return result; }
            set { result = value; }
        }

        public System.IO.Stream Stream { get { return stream; } }
        public IProgrammingView Form { get { return form; } }
        public DeviceDescription DeviceDescription { get { return deviceDescription; } }

        public ProgrammingDeviceEventArgs(System.IO.Stream stream, IProgrammingView form, DeviceDescription deviceDescription)
        {
            this.stream = stream;
            this.form = form;
            this.deviceDescription = deviceDescription;
        }
    }
}
