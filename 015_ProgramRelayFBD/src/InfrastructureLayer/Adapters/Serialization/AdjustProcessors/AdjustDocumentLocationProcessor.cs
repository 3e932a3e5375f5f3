/*
 * Shifts project diagrams whose stored bounds start left of or above the origin back into positive
 * coordinates, but only for devices that lack either inputs or outputs. Process walks every stored
 * model and looks up the device target by the diagram's DevValue. Only when every condition holds
 * does it call AdjustProjectDocumentStoreModel, which grows the scheme and work rectangles and
 * moves elements through adjusters taken from the element adjuster factory. Each other model is
 * passed through untouched under its own key. Results are gathered in a separate dictionary and
 * written back into the caller's dictionary after the loop, so the caller sees the changes in the
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;

/// <summary>
/// Процессор перемещения <see cref="ProjectDocumentStoreModel"/> через матрицу аффинных преобразований.
/// </summary>
internal class AdjustDocumentLocationProcessor : IDocumentStoreModelProcessor
{
    /// <summary>
    /// Supplies an adjuster per element type; element types without one keep their position.
    /// </summary>
    private readonly IElementAdjusterFactory _elementAdjusterFactory;
    /// <summary>
    /// Resolves a device target from the diagram's DevValue; a missing target leaves the model
    /// unchanged.
    /// </summary>
    private readonly IDeviceTargetRepository _deviceTargetRepository;

    public AdjustDocumentLocationProcessor(
        IElementAdjusterFactory elementAdjusterFactory,
        IDeviceTargetRepository deviceTargetRepository)
    {
        _elementAdjusterFactory = elementAdjusterFactory
                                  ?? throw new ArgumentNullException(nameof(elementAdjusterFactory));
        _deviceTargetRepository = deviceTargetRepository
                                 ?? throw new ArgumentNullException(nameof(deviceTargetRepository));
    }

    /// <inheritdoc cref="IDocumentStoreModelProcessor"/>
    public void Process(Dictionary<Guid, BaseDocumentStoreModel> models)
    {
        var adjustedModels = new Dictionary<Guid, BaseDocumentStoreModel>();

        foreach (var (uniqueId, model) in models)
        {
            if (model is not ProjectDocumentStoreModel projectModel)
            {
                // Models of any other kind are kept as they are.
                adjustedModels[uniqueId] = model;
                continue;
            }

            var target = _deviceTargetRepository.GetByDevValue(projectModel.DocumentModel.DevValue);
            // An unknown device gets no adjustment, since there is no device description to test.
            if (target is null)
            {
                adjustedModels[uniqueId] = model;
                continue;
            }

            // A device with both inputs and outputs is skipped, as is a diagram whose X and Y are
            // both zero or more; for example, bounds at (-40, 10) go on to be shifted.
            if (DeviceWithInOutputs(target.GetDeviceDescription()) || !OutsideOfCanvas(projectModel.DocumentModel.Bounds))
            {
                adjustedModels[uniqueId] = model;
                continue;
            }

            // A new model replaces the entry; the source model object itself is not modified.
            adjustedModels[uniqueId] = AdjustProjectDocumentStoreModel(projectModel);
        }

        // Clears the caller's dictionary and refills it from the collected results, keeping every
        // original key.
        FillDictionaryWithAdjustedModels(models, adjustedModels);
        return;


        // True only when both collections are non-empty, so a device with inputs but no outputs,
        // or the other way round, is a candidate for shifting.
        bool DeviceWithInOutputs(DeviceDescription deviceDescription) =>
            deviceDescription.InputDescriptions.Any() && deviceDescription.OutputDescriptions.Any();

        // One negative coordinate is enough to trigger the shift; width and height are not
        // checked.
        bool OutsideOfCanvas(RectangleF bounds) => bounds.X < 0 || bounds.Y < 0;
    }

    /// <summary>
    /// Example: bounds (-50, 20, 300, 200) give deltaX 50 and deltaY 20 and new bounds (0, 0, 350,
    /// 220). The work rectangle grows by the same 50 and 20, and each element is moved by (50, 0).
    /// </summary>
    private ProjectDocumentStoreModel AdjustProjectDocumentStoreModel(ProjectDocumentStoreModel projectModel)
    {
        // шаг 1: определяем проекцию перемещения фигуры.
        var deltaX = Math.Abs(projectModel.DocumentModel.Bounds.X);
        var deltaY = Math.Abs(projectModel.DocumentModel.Bounds.Y);
        // шаг 2: перемещаем границы.
        var adjustedSchemeBounds = AdjustSchemeBounds(projectModel.DocumentModel, deltaX, deltaY);
        var adjustedWorkRectangle = AdjustWorkRectangle(projectModel.DocumentModel, deltaX, deltaY);
        // шаг 3: перемещаем элементы. They move only along a negative axis; along a positive one
        // the grown bounds already reach them.
        var adjustedElements = projectModel.DocumentModel.Elements
            .Select(e => AdjustElement(e, Math.Max(0f, -projectModel.DocumentModel.Bounds.X),
                Math.Max(0f, -projectModel.DocumentModel.Bounds.Y)))
            .ToArray();
        // шаг 4: создаём модель скорректированной модели.
        var adjustedDrawingDocumentStoreModel = CreateAdjustedDrawingDocumentStoreModel(projectModel.DocumentModel,
            adjustedSchemeBounds, adjustedElements, adjustedWorkRectangle);
        // шаг 5: обновляем модель проекта.
        return CreateProjectDocumentStoreModel(projectModel, adjustedDrawingDocumentStoreModel);
    }

    private static void FillDictionaryWithAdjustedModels(
        Dictionary<Guid, BaseDocumentStoreModel> models,
        Dictionary<Guid, BaseDocumentStoreModel> adjustedModels)
    {
        // Clearing first loses nothing, because adjustedModels holds an entry for every original
        // key.
        models.Clear();
        foreach (var (guid, baseDocumentStoreModel) in adjustedModels)
            models[guid] = baseDocumentStoreModel;
    }

    private BaseElementStoreModel AdjustElement(BaseElementStoreModel element, float dx, float dy)
    {
        // Element types with no registered adjuster are returned unchanged, so they keep their old
        // coordinates even when other elements move.
        if (!_elementAdjusterFactory.TryGetAdjuster(element.GetType(), out var adjuster))
            return element;

        return adjuster.AdjustPosition(element, dx, dy);
    }

    /// <summary>
    /// The origin is reset to (0, 0) and the size grows by the deltas.
    /// </summary>
    private static RectangleF AdjustSchemeBounds(DrawingDocumentStoreModel model, float deltaX, float deltaY) => 
        new(0, 0, model.Bounds.Width + deltaX, model.Bounds.Height + deltaY);

    /// <summary>
    /// The work rectangle's own X and Y are discarded too, and its size grows by the deltas taken
    /// from the scheme bounds, not by its own offset.
    /// </summary>
    private static RectangleF AdjustWorkRectangle(DrawingDocumentStoreModel model, float deltaX, float deltaY) => 
        new(0, 0, model.WorkRectangle.Width + deltaX, model.WorkRectangle.Height + deltaY);

    /// <summary>
    /// Only bounds, elements and work rectangle change; variables, catalog sections, connector
    /// models, comment blocks and the remaining properties are carried over from the source model
    /// as they are.
    /// </summary>
    private static DrawingDocumentStoreModel CreateAdjustedDrawingDocumentStoreModel(
        DrawingDocumentStoreModel storeModel,
        RectangleF adjustedSchemeBounds,
        BaseElementStoreModel[] adjustedElements,
        RectangleF adjustedWorkRectangle
        ) =>
        new()
        {
            UniqueId = storeModel.UniqueId,
            Bounds = adjustedSchemeBounds,
            ApplicationVersionCreated = storeModel.ApplicationVersionCreated,
            LastChangingApplicationVersion = storeModel.LastChangingApplicationVersion,
            Elements = adjustedElements,
            Variables = storeModel.Variables,
            VariableCatalogSections = storeModel.VariableCatalogSections,
            ConnectorModels = storeModel.ConnectorModels,
            CommentBlockModels = storeModel.CommentBlockModels,
            DevValue = storeModel.DevValue,
            WorkRectangle = adjustedWorkRectangle,
            KeyFileName = storeModel.KeyFileName
        };

    /// <summary>
    /// Wraps the adjusted diagram together with the settings, external variable references and
    /// modificators taken from the source project model.
    /// </summary>
    private static ProjectDocumentStoreModel CreateProjectDocumentStoreModel(
        ProjectDocumentStoreModel storeModel,
        DrawingDocumentStoreModel adjustedDrawingDocumentStoreModel
    ) =>
        new()
        {
            DocumentModel = adjustedDrawingDocumentStoreModel,
            ProjectSettingModels = storeModel.ProjectSettingModels,
            ExternalVariableReferences = storeModel.ExternalVariableReferences,
            VariableUniqueIdModificators = storeModel.VariableUniqueIdModificators
        };
}
