using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Jalmenex.ExternalInterfaces;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Gives access to the services that open variable windows; the page factory is built per document
/// and page configuration.
/// </summary>
public interface IShowViewServices
{
    /// <summary>
    /// Возвращает сервис для открытия окна со списком переменных
    /// </summary>
    IShowVariablesManager GetShowVariablesManagerService();

    /// <summary>
    /// Возвращает сервис для актуализации неопределённых переменных
    /// </summary>
    IVariableReferenceService GetVariableReferenceService();

    /// <summary>
    /// Возвращает фабрику создания информации о переменных
    /// </summary>
    IVariablePageFactory GetVariablePageFactory(DrawingDocument drawingDocument,
                        IEnumerable<VariablesPageConfig> pageConfigs,
                        IShowingMessage showMessageService);
}
