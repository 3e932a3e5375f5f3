using CommandProcessor;
using System;

namespace STContext.Messages.Events {
    /// <summary>
    /// The event fired when a function needs to be opened.
    /// </summary>
    public sealed class NeedToOpenFunctionEvent : Event {
        #region interface
        public readonly Guid FunctionId;

        public NeedToOpenFunctionEvent(Guid functionId) {
            // FunctionId is a public readonly field, so it is fixed once the event has been built.
            FunctionId = functionId;
        }
        #endregion interface
    }
}
