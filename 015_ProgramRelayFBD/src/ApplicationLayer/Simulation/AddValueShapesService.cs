/*
 * Rebuilds the value shapes shown next to elements during simulation. Each element on the active
 * layer has its input and output value shape lists cleared, then creates new shapes into one
 * shared node list. That list is inserted into the layer in a single batch and brought to front.
 */
using System.Linq;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.Filters;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
    public sealed class AddValueShapesService
    {
        private readonly INServiceProvider _serviceProvider;

        public AddValueShapesService(INServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public void AddToDocument(NDrawingDocument document,
            SchemeEditor.DrawingSimulationService simulationService)
        {
            var nodeList = new NNodeList();
            var elementNodeList = document.ActiveLayer.Children(Element.FilterOfElement);
            var formatValue = simulationService.FormatIntegerValue;
            foreach (var element in elementNodeList.Cast<Element>())
            {
                element.InputsValueShapes.Clear();
                element.OutputValueShapes.Clear();
                element.CreateValueShapes(nodeList, formatValue, _serviceProvider);
            }
			
            var batchInsert = new NBatchInsert(document, nodeList);
            // The insert is skipped if the batch can't be inserted, but the reorder below still
            // runs.
            if (batchInsert.CanInsert(document.ActiveLayer, 1, false))
            {
                var eventSinkService = document.EventSinkService;
                // Document events are paused for the insert and resumed in finally, so they resume
                // even if the insert throws.
                var serviceStatus = eventSinkService.PauseEx();
                try
                {
                    batchInsert.Insert(document.ActiveLayer, 1, false);
                }
                finally
                {
                    eventSinkService.ResumeEx(serviceStatus);
                }
            }
			
            new NBatchReorder(document, nodeList).BringToFront(false);
        }
    }
}
