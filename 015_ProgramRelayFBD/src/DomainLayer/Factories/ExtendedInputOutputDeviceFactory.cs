/*
 * Builds diagram input and output elements from variable descriptions and inserts them into a
 * drawing document in one batch. AddNewInputsOutputs materializes both lists and computes one font
 * size from all their titles. It then gathers nodes from AddInputs and AddOutputs, and InsertNodes
 * places them on the active layer. Inputs stack at X 0 and outputs near the right edge, each
 * column continuing 20 units below the lowest existing element of its kind. Both add methods are
 * lazy iterators, so nothing is built until the node list enumerates them.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Elements;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.DomainLayer.Factories;

/// <summary>
/// Фабрика для создания расширяемого функционального блока
/// </summary>
public class ExtendedInputOutputDeviceFactory
{
    /// <summary>
    /// Device description handed to each InputOutputModuleHost that the add methods create.
    /// </summary>
    private readonly DeviceDescription _description;

    /// <summary>
    /// Создать экземпляр класса <see cref="ExtendedInputOutputDeviceFactory"/>
    /// </summary>
    public ExtendedInputOutputDeviceFactory(DeviceDescription description)
    {
        _description = description;
    }

    /// <summary>
    /// Добавить входные-выходные варекныые в документ
    /// </summary>
    public void AddNewInputsOutputs(NDrawingDocument document, IEnumerable<InOutDescription> inputDescriptions,
        IEnumerable<InOutDescription> outputDescriptions)
    {
        var descriptions = inputDescriptions.ToList();
        var items = outputDescriptions.ToList();
        var nodes = new NNodeList();
        // расчитываем размер шрифта на основе размера контейнера
        var fontSize = CalculateFontSize(descriptions.Concat(items));
        // ToArray forces the lazy iterator, and only then do the view check and element
        // construction run.
        nodes.AddRange(AddInputs(document, descriptions, ElementBlock.FontName, fontSize).ToArray());
        nodes.AddRange(AddOutputs(document, items, ElementBlock.FontName, fontSize).ToArray());
        InsertNodes(document, nodes);
    }

    /// <summary>
    /// Добавить входные переменные
    /// </summary>
    protected virtual IEnumerable<INNode> AddInputs(NDrawingDocument document, IEnumerable<InOutDescription> inputs,
        string fontName, float fontSize)
    {
        var inputDescriptions = inputs.ToList();
        // An empty list yields nothing before the view check, so an empty input set never throws,
        // even on a document without views.
        if (!inputDescriptions.Any())
            yield break;
        if (document.Views.Length < 1)
        {
            throw new InvalidOperationException(Resources.String674);
        }

        var host = new InputOutputModuleHost(_description);
        // The using declaration sits inside the iterator, so the proxy is disposed only after
        // enumeration finishes or the enumerator is disposed.
        using var proxy = new DynamicInOutProxy();
        var inputModules = inputDescriptions.Select(item => proxy.GetModule(item, host)).ToList();
        var builder = ElementBuilder.Instance;
        // New inputs start below the lowest existing input. With inputs at Y 0 and 20, coordY
        // starts at 40, and each new element then adds 20 (40, 60, ...).
        var coordY = GetMaxYCoord(document.ActiveLayer.Nodes.OfType<BaseElementInput>());
        for (var i = 0; i < inputModules.Count; i++)
        {
            var variableInfo = new InputVariableInfo(inputDescriptions[i].VariableIndex)
            {
                NameVariable = inputDescriptions[i].Title,
                TypeVariable = inputDescriptions[i].PinType
            };
            var director = new InputOutputDirector(builder, fontName, fontSize, null, inputDescriptions[i].PinType);
            var element = new InputDynamicElement(inputDescriptions[i], inputModules[i], variableInfo, director,
                new NPointF(0, coordY));
            // Initialize runs before the element is yielded, so callers receive initialized
            // elements.
            element.Initialize(null);
            yield return element;
            coordY += 20;
        }
    }

    /// <summary>
    /// Добавить выходные переменные
    /// </summary>
    protected virtual IEnumerable<INNode> AddOutputs(NDrawingDocument document, IEnumerable<InOutDescription> outputs,
        string fontName, float fontSize)
    {
        var outputDescriptions = outputs.ToList();
        if (!outputDescriptions.Any()) yield break;
        if (document.Views.Length < 1)
        {
            throw new InvalidOperationException(Resources.String674);
        }

        var host = new InputOutputModuleHost(_description);
        using var proxy = new DynamicInOutProxy();
        var outputModules = outputDescriptions.Select(item => proxy.GetModule(item, host)).ToList();
        var builder = ElementBuilder.Instance;
        var coordY = GetMaxYCoord(document.ActiveLayer.Nodes.OfType<BaseElementOutput>());
        // Outputs sit 10 units in from the document's right edge; with a width of 500 that is X
        // 490.
        var x = document.Bounds.Width - 10f;
        for (var i = 0; i < outputModules.Count; i++)
        {
            var variableInfo = new OutputVariableInfo(outputDescriptions[i].VariableIndex)
            {
                NameVariable = outputDescriptions[i].Title,
                TypeVariable = outputDescriptions[i].PinType
            };
            var director = new InputOutputDirector(builder, fontName, fontSize,
                outputDescriptions[i].PinType);
            var element = new OutputDynamicElement(outputDescriptions[i], outputModules[i], variableInfo,
                director,
                new NPointF(x, coordY));
            element.Initialize(null);
            yield return element;
            coordY += 20;
        }
    }

    /// <summary>
    /// Получить максимальную координату Y среди элементов
    /// </summary>
    private static float GetMaxYCoord(IEnumerable<Element> documentEndings)
    {
        var elements = documentEndings.ToList();
        // Returns 0 when there are none, so the column starts at the top. Otherwise it returns one
        // 20-unit row below the largest Y.
        return !elements.Any() ? 0 : elements.Max(i => i.Location.Y) + 20;
    }

    /// <summary>
    /// Расчитать размер шрифта на основе размера ввода-вывода
    /// </summary>
    private static float CalculateFontSize(IEnumerable<InOutDescription> inOutDescriptions)
    {
        // Titles are sized with the block font against a 10 by 10 box.
        return inOutDescriptions.Select(i => i.Title).CalculateCommonFontSize(ElementBlock.FontName,
            new SizeF(10f, 10f));
    }

    private static void InsertNodes(NDrawingDocument document, NNodeList nodes)
    {
        var operation = new NBatchInsert(document, nodes);
        // If the batch cannot go in at index 0 of the active layer, the nodes are not inserted and
        // no exception is raised.
        if (operation.CanInsert(document.ActiveLayer, 0, false))
        {
            operation.Insert(document.ActiveLayer, 0, false);
        }
    }
}
