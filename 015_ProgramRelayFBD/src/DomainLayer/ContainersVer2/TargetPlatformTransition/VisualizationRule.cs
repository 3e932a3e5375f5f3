namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;

using DomainLayer.Commands;
using DomainLayer.Interfaces;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using System;

/// <summary>
/// Представляет собой обработчик правила смены целевой платформы проекта,
/// освобождающий ресурсы системы модулей индикации.
/// </summary>
public class VisualizationRule : IExecuteChangeTargetPlatformRuleProcessor
{
    #region Fields
    /// <summary>
    /// Its resources are released on every successful handling.
    /// </summary>
    private readonly IModuleVisualization _moduleVisualization;

    private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;
    #endregion

    #region Contructors
    /// <summary>
    /// Создает новый экземпляр класса <see cref="VisualizationRule"/>.
    /// </summary>
    /// <param name="moduleVisualization">Объект системы модулей индикации.</param>
    /// <param name="processor">Следующий обработчик правила или null.</param>
    public VisualizationRule(
        IModuleVisualization moduleVisualization,
        IExecuteChangeTargetPlatformRuleProcessor processor)
    {
        _moduleVisualization = moduleVisualization
            ?? throw new ArgumentNullException(nameof(moduleVisualization));

        // May be null; this rule is then the last in the chain.
        _processor = processor;
    }
    #endregion

    #region Implementation of IExecuteChangeTargetPlatformRuleProcessor
    /// <inheritdoc />
    public void Handle(ChangeTargetPlatformRuleCommand command)
    {
        // Runs the rest of the chain first, so those rules finish before the check below and
        // before resources are released.
        _processor?.Handle(command);

        DeviceFamily deviceFamily = command.DeviceDescription.DeviceFamily;

        // Only container version 2 families with a graphics display are accepted; any other target
        // throws after the chain has already run.
        if (deviceFamily is not ContainersVer2System
            || deviceFamily.Display is not GraphicsDisplay)
        {
            throw new NotSupportedException($"{nameof(deviceFamily)}");
        }

        // При смене целевой платформы на графическую необходимо освободить ресурсы в принудительном порядке.
        _moduleVisualization.ReleaseResources();
    }
    #endregion
}
