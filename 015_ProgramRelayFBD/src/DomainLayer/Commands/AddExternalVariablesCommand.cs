using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Puts beside the new macro block the variable blocks of the scheme variables that its inputs
    /// read and its outputs write: readings left of the block, writings right of it, connected to
    /// their pins.
    /// </summary>
    public sealed class AddExternalVariablesCommand : IReplaceLogicWithMacroCommand
    {
        private readonly Dictionary<Guid, BaseVariableInfo> _variables;
        private readonly float _margin;

        /// <param name="variables">The variables by the id of the macro input or output.</param>
        /// <param name="margin">The distance between the macro block and the variable blocks.</param>
        public AddExternalVariablesCommand(Dictionary<Guid, BaseVariableInfo> variables, float margin)
        {
            _variables = variables ?? throw new ArgumentNullException(nameof(variables));
            _margin = margin;
        }

        public void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress)
        {
            progress.Reset(Resources.VariableCreation, _variables.Count);
            var history = document.GetHistoryService() as HistoryManager;
            foreach (var pin in element.Ports.Nodes.OfType<PortConnection>())
            {
                if (!_variables.TryGetValue(pin.UniqueIdElement, out var variable))
                    continue;

                var isInput = pin.TypePort == PortType.Input;
                var variableElement = VariableElementFactory.Instance.CreateVariableElement(variable, !isInput, new NPointF());
                var x = isInput ? element.Bounds.Left - _margin - variableElement.Width : element.Bounds.Right + _margin;
                variableElement.Location = new NPointF(x, pin.Location.Y - variableElement.Height / 2);
                document.ActiveLayer.AddChild(variableElement);
                history?.Record(new InsertElementAction(variableElement, document.ActiveLayer));

                var variablePort = variableElement.Ports.Nodes.OfType<PortConnection>().First();
                var connector = document.Connect(pin, variablePort, Connector.Factory);
                history?.Record(new ConnectAction(connector));
                progress.Report(progress.Value + 1);
            }
        }
    }
}
