/*
 * Undoable insert and remove of a diagram element that also keep the element's own state across
 * undo and redo. Before the base command takes the node out, its state is captured into a saver.
 * After the base puts the node back, that saver is restored. The remove variant runs the same
 * steps in reverse.
 */
using System;
using Nevron.Dom;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.ExternalInterfaces.Drawing;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.CommandAction
{
    internal class InsertElementAction : InsertedCommand
    {
        protected SaverElementState saver;

        public InsertElementAction(INNode shape, NLayer layer) : base(shape, layer)
        {}

        public override bool Execute()
        {
            Boolean result = base.Execute();
            SaverStatesFactory.Restore(saver);
            return result;
        }

        public override bool UnExecute()
        {
            saver = SaverStatesFactory.CreateSaver(this.node as IElementState);
            return base.UnExecute();
        }
    }

    internal sealed class RemoveElementAction : InsertElementAction
    {
        public RemoveElementAction(INNode shape, NLayer layer) : base(shape, layer)
        {
            // A saver exists from construction on, and each Execute replaces it with a fresh
            // capture.
            saver = SaverStatesFactory.CreateSaver(shape as IElementState);
        }

        public override bool Execute()
        {
            return base.UnExecute();
        }

        public override bool UnExecute()
        {
            return base.Execute();
        }
    }
}
