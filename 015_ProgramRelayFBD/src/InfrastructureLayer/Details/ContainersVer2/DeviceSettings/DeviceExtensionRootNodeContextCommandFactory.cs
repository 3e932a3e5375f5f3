/*
 * Builds the context menu for a device tree node that offers one command per extension module
 * target, grouped under one parent command. Clicking a module command creates the module model
 * under the owner node through the service, then hands it to the form presenter to add its
 * elements. Errors raised by the click are shown through the presenter and do not propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.Properties;


namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.DeviceSettings
{
    public class DeviceExtensionRootNodeContextCommandFactory : IDeviceExtensionRootNodeContextCommandFactory
    {
        public DeviceExtensionRootNodeContextCommandFactory(FormPresenter formPresenter,
            CreateDeviceExtensionService service, IEnumerable<IDeviceTarget> targets)
        {
            _formPresenter = formPresenter;
            _service = service;
            // The targets are copied once, so changes to the source sequence later do not reach
            // the menu.
            _deviceExtensionTargets = targets.ToList();
        }


        public NCommand[] CreateDeviceModuleContextCommands(TreeNodeEx ownerNode)
        {
            var retval = new List<NCommand>();

            foreach (var module in _deviceExtensionTargets)
            {
                var desc = module.GetDeviceDescription();
                var command = new NCommand(new NCommandProperties { Text = desc.Name });
                // Each command takes its text from the description name and its icon from the
                // target image.
                command.Properties.ImageInfo.Image = module.Image;

                retval.Add(command);

                // The handler captures both the module and the owner node, and it fetches the
                // description again on each click.
                command.Click += (sender, args) =>
                {
                    try
                    {
                        var deviceDescription = module.GetDeviceDescription();
                        var createdModel = _service.CreateModel(module, ownerNode);
                        _formPresenter.AddDeviceModuleElements(createdModel, deviceDescription);
                    }
                    catch (OverflowException ex)
                    {
                        _formPresenter.ShowMessage(ex.Message,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            JalmenexSystemImages.Exclamation);
                    }
                    catch (Exception ex)
                    {
                        _formPresenter.ShowErrorMessageWithDetails(ex);
                    }
                };
            }

            // With no targets, the node has no menu, not an empty parent command.
            if (retval.Count <= 0)
            {
                return new NCommand[0];
            }

            var mainCommand = new NCommand(new NCommandProperties { Text = Resources.AddExtensionModule });
            mainCommand.Commands.AddRange(retval.ToArray());

            return new[] { mainCommand };
        }


        private readonly CreateDeviceExtensionService _service;
        private readonly List<IDeviceTarget> _deviceExtensionTargets;
        private readonly FormPresenter _formPresenter;
    }
}
