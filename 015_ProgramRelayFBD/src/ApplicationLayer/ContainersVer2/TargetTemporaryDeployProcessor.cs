/*
 * Acts as one link in a chain of handlers run when a project's target platform changes. It first
 * requires the device family to be ContainersVer2System. It then gets a deployment path from the
 * device's Dev value, runs the deploy command on it, and passes the command to the next handler,
 * if there is one. A finally block then runs the cleanup command and empties the source, target
 * and matching repositories. As a result, later handlers run while the temporary deployment
 * exists, and the shared repositories are empty after every Handle call.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

using DomainLayer.ContainersVer2;
using DomainLayer.Commands;
using DomainLayer.Interfaces;
using DomainLayer.ContainersVer2.TargetPlatformTransition;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using System;

/// <summary>
/// Представляет собой обработчик правила смены целевой платформы проекта,
/// подключающий целевое развертывание во временной папке.
/// </summary>
public class TargetTemporaryDeployProcessor : IExecuteChangeTargetPlatformRuleProcessor
{
    #region Fields
    /// <summary>
    /// Turns the device's Dev value into the folder where the temporary deployment goes.
    /// </summary>
    private readonly ITargetPathProvider _targetPathProvider;
    /// <summary>
    /// The next handler in the chain; it may be null, and then this handler ends the chain.
    /// </summary>
    private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

    /// <summary>
    /// Takes the path from the path provider as its argument.
    /// </summary>
    private readonly ICommand<string> _deployCommand;
    /// <summary>
    /// Runs in the finally block, whether the deploy or the next handler succeeded or failed.
    /// </summary>
    private readonly ICommand _cleanUpDeploymentCommand;

    /// <summary>
    /// This and the two repositories below are cleared after every Handle call, so data does not
    /// carry over between platform changes.
    /// </summary>
    private readonly IContainerTemplateRepository _sourceTemplateRepository;
    private readonly IContainerTemplateRepository _targetTemplateRepository;
    private readonly IParametersFromContainersMatchingRepository _parametersFromContainersMatchingRepository;
    #endregion

    #region Contructors

    /// <summary>
    /// Создает новый экземпляр класса <see cref="TargetTemporaryDeployProcessor"/>.
    /// </summary>
    /// <param name="targetPathProvider">Поставщик путей развертывания.</param>
    /// <param name="deployCommand">Команда развертывания.</param>
    /// <param name="cleanUpDeploymentCommand">Команда очистки развертывания.</param>
    /// <param name="sourceTemplateRepository">Репозиторий шаболонов исходного проекта.</param>
    /// <param name="targetTemplateRepository">Репозиторий шаболонов конечного проекта.</param>
    /// <param name="parametersFromContainersMatchingRepository">Репозиторий соответствий параметров в контейнерах.</param>
    /// <param name="processor">Следующий обработчик правила или null.</param>
    public TargetTemporaryDeployProcessor(
        ITargetPathProvider targetPathProvider,
        ICommand<string> deployCommand,
        ICommand cleanUpDeploymentCommand,
        IContainerTemplateRepository sourceTemplateRepository,
        IContainerTemplateRepository targetTemplateRepository,
        IParametersFromContainersMatchingRepository parametersFromContainersMatchingRepository,
        IExecuteChangeTargetPlatformRuleProcessor processor = null)
    {
        _targetPathProvider = targetPathProvider ?? throw new ArgumentNullException(nameof(targetPathProvider));

        _deployCommand = deployCommand ?? throw new ArgumentNullException(nameof(deployCommand));
        _cleanUpDeploymentCommand = cleanUpDeploymentCommand ?? throw new ArgumentNullException(nameof(cleanUpDeploymentCommand));

        _sourceTemplateRepository = sourceTemplateRepository ?? throw new ArgumentNullException(nameof(sourceTemplateRepository));
        _targetTemplateRepository = targetTemplateRepository ?? throw new ArgumentNullException(nameof(targetTemplateRepository));
        _parametersFromContainersMatchingRepository = parametersFromContainersMatchingRepository ?? throw new ArgumentNullException(nameof(parametersFromContainersMatchingRepository));

        // Left unchecked because null is a valid end of the chain.
        _processor = processor;
    }
    #endregion

    #region Implementation of IExecuteChangeTargetPlatformRuleProcessor
    /// <inheritdoc />
    public void Handle(ChangeTargetPlatformRuleCommand command)
    {
        // This check comes before the try, so a wrong family throws without running the cleanup or
        // clearing the repositories.
        if (command.DeviceDescription.DeviceFamily is not ContainersVer2System)
        {
            throw new InvalidOperationException();
        }

        try
        {
            string path = _targetPathProvider.GetTargetPathByDevValue(command.DeviceDescription.Dev);

            // Deploys before delegating, so the next handler runs with the deployment in place.
            _deployCommand.Execute(path);

            // Exceptions from the next handler still reach the finally block and then go on to the
            // caller.
            _processor?.Handle(command);
        }
        finally
        {
            // Развертывание и репозитории шаблонов очищаются в любом случае.
            _cleanUpDeploymentCommand.Execute();

            // These Clear calls come after the cleanup command, so if cleanup throws, the
            // repositories are not cleared.
            _sourceTemplateRepository.Clear();
            _targetTemplateRepository.Clear();
            _parametersFromContainersMatchingRepository.Clear();
        }
    }
    #endregion
}
