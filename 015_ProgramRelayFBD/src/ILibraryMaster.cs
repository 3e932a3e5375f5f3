/*
 * Defines a library master that reacts to double-click activation, supplies its own hover cursor
 * and raises events that carry node lists through ChangeMastersEventArgs.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram.WinForm;
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD
{
    public class ChangeMastersEventArgs : EventArgs
    {
        NNodeList masters;

        public NNodeList Masters
        {
            get { return masters; }
        }

        /// <summary>
        /// Stores the given list as is, so a null list is kept and returned by Masters.
        /// </summary>
        public ChangeMastersEventArgs(NNodeList list)
        {
            masters = list;
        }
    }

    public interface ILibraryMaster
    {
        void ProcessDoubleClick();
        Cursor Cursor
        {
            get;
        }
        event EventHandler<ChangeMastersEventArgs> AddingChilds;
        event EventHandler<ChangeMastersEventArgs> AddingRoot;
    }
}
