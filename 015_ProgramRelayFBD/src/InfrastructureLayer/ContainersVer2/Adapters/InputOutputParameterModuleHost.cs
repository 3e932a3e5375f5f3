/*
 * Serves input/output parameter modules with the device description, message boxes and the
 * container parameter descriptions for a device input/output description. The constructor wires a
 * GetContainerInOutParameterDescriptionsService from the template and device-description
 * repositories. Each lookup passes that service the node index and value finders and the
 * linker-entries repository held here. Message boxes go through MessageBoxEx, titled with the
 * current brand's application title.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using Brand = Jalmenex.ExternalInterfaces.Brand;
using MessageBoxEx = Jalmenex.MessageBox.MessageBoxEx;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    public class InputOutputParameterModuleHost : IInputOutputParameterHost
    {
        private readonly DeviceDescription _deviceDescription;
        private readonly GetContainerInOutParameterDescriptionsService _getContainerInputOutputParameterDescriptions;
        private readonly ILinkerEntriesRepository _linkerEntriesRepository;

        private readonly IFindNodeIndexService _findNodeIndexService;
        private readonly IFindNodeValueService _findNodeValueService;

        /// <summary>
        /// The device description is stored and later returned as given, and the finder services
        /// are created once here and reused by every lookup.
        /// </summary>
        internal InputOutputParameterModuleHost(DeviceDescription deviceDescription, IContainerTemplateRepository templateRepository, ILinkerEntriesRepository linkerEntriesRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _deviceDescription = deviceDescription;
            _linkerEntriesRepository = linkerEntriesRepository;
            _getContainerInputOutputParameterDescriptions = new GetContainerInOutParameterDescriptionsService(templateRepository, new FindDescriptorSectionService(), deviceDescriptionRepository);
            _findNodeIndexService = new FindNodeIndexService();
            _findNodeValueService = new FindNodeValueService();
        }

        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null, string footer = null)
        {
            // The caption is always the current brand's application title, while the caller's
            // buttons, image, owner, hyperlink processor and footer pass straight through.
            return Jalmenex.MessageBox.MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner, hyperLinkProcessor, footer);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            // This host offers no notifications: every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, null, null, null);
        }

        public DeviceDescription GetDeviceDescription()
        {
            return _deviceDescription;
        }

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IContainerInputOutputParameterDescription> GetInOutContainerParameterDescriptions(InputOutputDescription description)
        {
            // The template and device-description repositories were bound at construction, while
            // the two finders and the linker-entries repository are handed over on each call.
            return _getContainerInputOutputParameterDescriptions.GetByDeviceInputOutputDescription(description, _findNodeIndexService, _findNodeValueService, _linkerEntriesRepository);
        }
    }
}
