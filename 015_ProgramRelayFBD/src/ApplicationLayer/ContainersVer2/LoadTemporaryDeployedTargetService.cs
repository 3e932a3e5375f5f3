/*
 * Loads the link description items of the temporarily deployed target and checks them before
 * returning. The path joins the fixed temporary bin folder with the container family's link file
 * name, and the repository reads the items from it. The single LINKS node among them has its
 * modifiers validated, and the whole item list, not only that node, is returned.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Linker;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class LoadTemporaryDeployedTargetService : ILoadTemporaryDeployedTargetService
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        private readonly ContainersVer2System _containerFamily;

        public LoadTemporaryDeployedTargetService(IDescriptionItemRepository descriptionItemRepository, ContainersVer2System containerFamily)
        {
            _descriptionItemRepository = descriptionItemRepository ?? throw new ArgumentNullException(nameof(descriptionItemRepository));
            _containerFamily = containerFamily ?? throw new ArgumentNullException(nameof(containerFamily));
        }

        public IEnumerable<DescriptionItem> LoadLinkDescriptionItems()
        {
            string linkFile = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinTemporaryPath,
                _containerFamily.LinkFileName);

            List<DescriptionItem> descriptionItems =
                _descriptionItemRepository.LoadFromTemplateIfExist(linkFile).ToList();

            // Exactly one LINKS node is required. With none, SingleOrDefault returns null and
            // reaches the throw; with more than one, SingleOrDefault itself throws
            // InvalidOperationException.
            Validate(descriptionItems.GetNodes(
                 "LINKS")
                 .SingleOrDefault()
                ?? throw new InvalidOperationException());

            return descriptionItems;
        }

        private static void Validate(DescriptionItem links)
        {
            string[] validModifiers = { "M0x00", "M0x03", "M0x06", "M0x07", "M0x08", "M0x09", "M0x0A", "M0x0C", "M0x0E" };
            // Every link's modifier name, taken from the first tuple item, must be one of these
            // nine names. A single unknown modifier rejects the whole file with FormatException.
            if (links.GetAllLinksWithModifiers().Select(item => item.Item1)
                .Any(modifier => !validModifiers.Contains(modifier.Name)))
                throw new FormatException(Jalmenex.DeviceContainersVer2.Properties.Resources.UnsupportedLinkerModifiers);
        }
    }
}
