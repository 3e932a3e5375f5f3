using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using ProgramRelayFbd.Messages.Commands.Master;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Обрабатывает команды, запрашиваемые приложением экспорта OPC-тегов.
/// </summary>
[Export("OpcExport", typeof(ICommandProcessor))]
public sealed class OpcExportProcessor : BaseCommandProcessor
{
    /// <summary>
    /// All message display and device lookup is forwarded to this presenter.
    /// </summary>
    private readonly FormPresenter _mainPresenter;

    /// <summary>
    /// Создает экземпляр <see cref="OpcExportProcessor"/>.
    /// </summary>
    /// <param name="mainPresenter">Основное представление.</param>
    public OpcExportProcessor(FormPresenter mainPresenter)
        : base(null)
    {
        _mainPresenter = mainPresenter;
    }

    /// <inheritdoc/>
    /// <param name="text">Выводимый текст сообщения.</param>
    /// <param name="buttons">Состав кнопок.</param>
    /// <param name="image">Картинка в сообщении.</param>
    /// <param name="owner">Родительское окно.</param>
    /// <param name="hyperLinkProcessor">Обработчик гиперссылки.</param>
    public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
    {
        return _mainPresenter.ShowMessage(text, buttons, image, owner, hyperLinkProcessor);
    }

    /// <inheritdoc/>
    public void ShowNotification(string title, string message, Image image)
    {
        _mainPresenter.ShowNotification(title, message, image);
    }

    /// <inheritdoc/>
    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
    {
        _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
    }

    /// <inheritdoc/>
    protected override CommandResult HandleCommand(Command command)
    {
        // Only the self-device request is served; any other command type throws rather than
        // returning an error result.
        return command switch
        {
            GetSelfDeviceCommand => HandleGetSelfDeviceCommand(),
            _ => throw new UnhandledCommandException(command)
        };
    }

    /// <summary>
    /// Обрабатывает команду, запрашивающую устройство, проекту которого принадлежит текущий экран.
    /// </summary>
    /// <returns>Устройство, проекту которого принадлежит текущий экран, и его переменные.</returns>
    private CommandResult HandleGetSelfDeviceCommand()
    {
        // Takes the first device in Self mode; if several exist, the rest are ignored.
        var selfDevice = _mainPresenter.GetDeviceOptions<IRs485DeviceInfo>().FirstOrDefault(item => item.Mode == Jalmenex.ExternalInterfaces.Rs485Mode.Self);
        if (selfDevice is null)
        {
            // Returned as a result, not thrown, so the caller receives the error through the
            // command channel.
            return new ErrorResult(new InvalidOperationException(Resources.SelfDeviceHasNotBeenCreatedYet));
        }

        // Convert.ToInt32 throws if the address cannot be represented as an int.
        return new GetSelfDeviceResult(selfDevice.Name, Convert.ToInt32(selfDevice.Address), selfDevice.GetDeviceVariables().Cast<IRs485VariableInfo>().Select(VariableTranslator.To), selfDevice.IsElderByteForward, selfDevice.IsElderRegForward);
    }
}
