/*
 * Tests element construction, wiring and numbering. CreateFunction builds an StFunctionElement
 * with two discrete inputs and one discrete output through MacroBlocksDirector. The tests then
 * check where the three ports sit relative to the element's frame. They check that the connector
 * factory links ports only for a real connector, not a preview. They also check how elements
 * sharing a title get the smallest free number.
 */
using System;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class ElementTests
    {
        private static StFunctionElement CreateFunction(string name)
        {
            var director = new MacroBlocksDirector(ElementBuilder.Instance,
                new[] { new InputDescription("A", VariableType.Discrete), new InputDescription("B", VariableType.Discrete) },
                new[] { new OutputDescription("Q", VariableType.Discrete) });
            return StFunctionElement.Create(name, string.Empty, Guid.NewGuid(), director, Guid.NewGuid());
        }

        /// <summary>
        /// Returns the first port of the given type, so for inputs that is A.
        /// </summary>
        private static PortConnection Port(Element element, PortType type) =>
            element.PortConnections.First(port => port.TypePort == type);

        [Fact]
        public void Initialize_PutsEachPortOnTheOuterEndOfItsPin()
        {
            var element = CreateFunction("F");

            var ports = element.PortConnections.ToList();
            Assert.Equal(new[] { 0, 1, 2 }, ports.Select(port => port.Id));
            Assert.All(ports, port => Assert.Equal(element.UniqueId, port.UniqueIdElement));
            // The first rectangle path is taken as the frame. Input ports must sit 2.5 units left
            // of its left edge and the output 2.5 units right of its right edge, compared to 3
            // decimal places.
            var frame = element.Primitives.Nodes.OfType<NRectanglePath>().First().Bounds;
            Assert.All(ports.Where(port => port.TypePort == PortType.Input), port => Assert.Equal(frame.Left - 2.5f, port.Location.X, 3));
            Assert.Equal(frame.Right + 2.5f, Port(element, PortType.Output).Location.X, 3);
        }

        [Fact]
        public void ConnectorFactory_ConnectsOutputToInput_ButNotForAPreview()
        {
            var document = new NDrawingDocument();
            var source = CreateFunction("F");
            var target = CreateFunction("F");
            document.ActiveLayer.AddChild(source);
            document.ActiveLayer.AddChild(target);
            var output = Port(source, PortType.Output);
            var input = Port(target, PortType.Input);

            // With the preview flag set, a connector is created but the two ports stay unlinked.
            var preview = Connector.Factory.Create(new[] { output.Location, input.Location }, output, input, true);
            Assert.False(PortConnection.HasConnection(output, input));

            // Without the flag, the connector's shapes are the two elements and the input reports
            // the output as its only connected port.
            var connector = (Connector)Connector.Factory.Create(new[] { output.Location, input.Location }, output, input, false);
            Assert.Same(source, connector.FromShape);
            Assert.Same(target, connector.ToShape);
            Assert.Equal(new[] { output }, input.GetConnectedPort());
            Assert.True(target.IsPortConnectedAtLeastOne());
            Assert.NotSame(preview, connector);
        }

        [Fact]
        public void AddIdentificatorToCollection_TakesTheSmallestFreeNumberOfTheTitle()
        {
            var layer = new NDrawingDocument().ActiveLayer;
            var first = CreateFunction("F");
            var second = CreateFunction("F");
            var other = CreateFunction("G");
            foreach (var element in new[] { first, second, other })
            {
                // Each element is added to the layer before it takes its number.
                layer.AddChild(element);
                element.AddIdentificatorToCollection();
            }
            // Numbers are counted per title: the two F elements get 1 and 2, while G starts again
            // at 1.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { first.Identificator, second.Identificator, other.Identificator });

            layer.RemoveChild(first);
            var third = CreateFunction("F");
            layer.AddChild(third);
            // With F1 removed, the new F takes the freed 1 rather than 3, and its title text
            // becomes the title plus number, "F1".
            third.AddIdentificatorToCollection();

            Assert.Equal(1, third.Identificator);
            Assert.Equal("F1", ((NTextPrimitive)third.Primitives.GetChildByName(ElementBuilder.TitlePrimitiveName)).Text);
        }
    }
}
