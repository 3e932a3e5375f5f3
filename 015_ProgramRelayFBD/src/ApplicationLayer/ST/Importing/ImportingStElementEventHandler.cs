/*
 * Propagates rename and replace events for ST functions and function blocks onto scheme elements
 * that reference them. The two collections are supplied once at construction and held by
 * reference, so the handler sees any changes the owner makes to them later. A rename event
 * rewrites the title of every matching element. A replace event repoints every matching element to
 * the new unique id.
 */
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST.Events;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ST.Importing
{
    /// <summary>
    /// Обработчит события связенные с изменениями функций и функциональных блоков по элменетам схемы
    /// </summary>
    internal sealed class ImportingStElementEventHandler
    {
        /// <summary>
        /// Function call elements searched by the function handlers, matched on FunctionUId.
        /// </summary>
        readonly IReadOnlyCollection<StFunctionElement> _functions;
        /// <summary>
        /// Function block elements searched by the block handlers, matched on FunctionBlockUId.
        /// </summary>
        readonly IReadOnlyCollection<StFunctionBlockElement> _functionBlocks;

        public ImportingStElementEventHandler(
            IReadOnlyCollection<StFunctionElement> functions,
            IReadOnlyCollection<StFunctionBlockElement> functionBlocks)
        {
            _functions = functions;
            _functionBlocks = functionBlocks;
        }

        public void Handle(InvokedFromBlockFunctionRenamed ev)
        {
            // Every element calling the renamed function gets the new name as its title; if none
            // match, nothing changes.
            _functions
                .Where(item => item.FunctionUId == ev.FunctionUId)
                .ForEach(item => item.UpdateTitleId(ev.NewName));
        }

        public void Handle(FunctionReplaced ev)
        {
            // Matching is on the old id, so after this call no element in the collection still
            // refers to OldFunctionUId.
            _functions
                .Where(item => item.FunctionUId == ev.OldFunctionUId)
                .ForEach(item => item.UpdateFunctionUid(ev.NewFunctionUId));
        }

        public void Handle(FunctionBlockRenamed ev)
        {
            // Same as the function rename, applied to function block elements.
            _functionBlocks
                .Where(item => item.FunctionBlockUId == ev.FunctionBlockUId)
                .ForEach(item => item.UpdateTitleId(ev.NewName));
        }

        public void Handle(FunctionBlockReplaced ev)
        {
            // Every element that referenced the old block id is moved to the new one.
            _functionBlocks
                .Where(item => item.FunctionBlockUId == ev.OldFunctionBlockUId)
                .ForEach(item => item.UpdateFunctionBlockUId(ev.NewFunctionBlockUId));
        }
    }
}
