using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Ninject.Modules;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Создает компоненты, взаимодействующие с функционалом установки аддонов.
/// </summary>
public sealed class AddOnsInstallerFacade : IAddOnsInstallerFacade
{
    /// <summary>
    /// All add-on loading is delegated to this installer.
    /// </summary>
    private readonly IAddOnsInstaller _addOnsInstaller;

    public AddOnsInstallerFacade(IAddOnsInstaller addOnsInstaller)
    {
        _addOnsInstaller = addOnsInstaller;
    }

    /// <inheritdoc/>
    public IDisposable CreateWaitCursor()
    {
        return new WaitCursor();
    }

    /// <summary>
    /// Загружает команды из аддонов.
    /// </summary>
    /// <param name="ninjectModule">Модуль, в котором производится регистрация зависимостей.</param>
    /// <param name="compositionContainer">Контейнер с компонентами для расширения функциональности ярлыка.</param>
    /// <param name="owner">Окно, выступающее владельцем для команд из аддонов.</param>
    /// <returns>Команды из аддонов.</returns>
    internal Task<IEnumerable<NCommand>> LoadCommandFromAddons(INinjectModule ninjectModule, CompositionContainer compositionContainer, IWin32Window owner)
    {
        return _addOnsInstaller.LoadDeviceAddOns(ninjectModule, compositionContainer, owner);
    }
}
