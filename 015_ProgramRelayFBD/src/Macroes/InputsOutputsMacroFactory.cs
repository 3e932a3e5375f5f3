using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Ставит входы и выходы макроса: новый макрос получает один вход и один выход, каждый
    /// следующий вход или выход встаёт под последним из них.
    /// </summary>
    public sealed class InputsOutputsMacroFactory : InputsOutputsBaseFactory
    {
        /// <summary>
        /// Расстояние между входами или выходами макроса по вертикали.
        /// </summary>
        private const float StepY = 10f;

        /// <summary>
        /// Левый край выходов макроса, пока в документе нет ни одного выхода.
        /// </summary>
        private const float OutputsX = 100f;

        public override void CreateInputsOutputs(NDrawingDocument document)
        {
            AddInputOutput(document, true);
            AddInputOutput(document, false);
        }

        /// <summary>
        /// Добавляет в документ макроса вход (addInput) или выход с логическим типом.
        /// </summary>
        internal static void AddInputOutput(NDrawingDocument document, bool addInput)
        {
            var layer = document.ActiveLayer;
            if (addInput)
            {
                var inputs = layer.Nodes.OfType<MacroInput>().ToList();
                var index = inputs.Count == 0 ? 0 : inputs.Max(item => item.IndexInput) + 1;
                var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, ElementBlock.FontSize,
                    typeOutput: VariableType.Bool, height: 30f);
                var location = new NPointF(0, inputs.Count == 0 ? StepY : inputs.Max(item => item.Bounds.Bottom) + StepY);
                layer.AddChild(MacroInput.Create(Resources.InputName + index, index, location, director));
            }
            else
            {
                var outputs = layer.Nodes.OfType<MacroOutput>().ToList();
                var index = outputs.Count == 0 ? 0 : outputs.Max(item => item.IndexOutput) + 1;
                var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, ElementBlock.FontSize,
                    VariableType.Bool, null, 30f);
                var location = outputs.Count == 0
                    ? new NPointF(OutputsX, StepY)
                    : new NPointF(outputs[0].Bounds.Left, outputs.Max(item => item.Bounds.Bottom) + StepY);
                var output = new MacroOutput(Resources.OutputName + index, index, location, director);
                output.Initialize();
                layer.AddChild(output);
            }
        }
    }
}
