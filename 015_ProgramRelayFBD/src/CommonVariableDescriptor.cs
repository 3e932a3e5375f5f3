using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// A variable of any kind as the variables panel filters it: by its name, type and comment.
    /// </summary>
    internal sealed class CommonVariableDescriptor : VariableInfoBaseDecorator, IDisposable
    {
        private readonly BaseVariableInfo _infoVariable;

        public CommonVariableDescriptor(BaseVariableInfo infoVariable)
        {
            _infoVariable = infoVariable ?? throw new ArgumentNullException(nameof(infoVariable));
        }

        [System.ComponentModel.Browsable(false)]
        public override BaseVariableInfo InfoVariable => _infoVariable;

        public string NameVariable => _infoVariable.NameVariable;

        public VariableType TypeVariable => _infoVariable.TypeVariable;

        public string Comment => _infoVariable.Comment;

        public void Dispose() => ClearFiltrationProperties();
    }
}
