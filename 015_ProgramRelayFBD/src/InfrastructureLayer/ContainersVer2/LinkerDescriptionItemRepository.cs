/*
 * Loads and saves the linker description items of one container family, from a file whose name is
 * the family's link file name combined with a configured base folder. Loads go through the file
 * repository, which reads the ".template" backup when it exists. Every load checks that the items
 * contain a single LINKS node and that each link modifier is one of a fixed set of names. Saves
 * create that backup before the first overwrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public class LinkerDescriptionItemRepository : ILinkerDescriptionItemRepository
    {
        public LinkerDescriptionItemRepository(
            IDescriptionItemRepository descriptionItemRepository,
            ContainersVer2System containerFamily,
            IOptions<LinkerDescriptionItemRepositorySettings> options)
        {
            _descriptionItemRepository = descriptionItemRepository ?? throw new ArgumentNullException(nameof(descriptionItemRepository));
            _containerFamily = containerFamily ?? throw new ArgumentNullException(nameof(containerFamily));
            // The path is read once here, so later changes to the options do not affect this
            // instance.
            _baseBinDevicePath = options.Value.BaseBinDevicePath;
        }


        public IEnumerable<DescriptionItem> LoadLinkDescriptionItems()
        {
            var linkerPath = Path.Combine(_baseBinDevicePath, _containerFamily.LinkFileName);
            var rootItem = _descriptionItemRepository.LoadFromTemplateIfExist(linkerPath).ToList();

            // SingleOrDefault throws InvalidOperationException when there are several LINKS nodes,
            // and a missing node throws the same exception type explicitly.
            Validate(rootItem.GetNodes("LINKS").SingleOrDefault() ?? throw new InvalidOperationException());

            // The loaded list itself is returned, including its root, not only the LINKS node.
            return rootItem;
        }

        public async Task<IEnumerable<DescriptionItem>> LoadLinkDescriptionItemsAsync()
        {
            var linkerPath = Path.Combine(_baseBinDevicePath, _containerFamily.LinkFileName);
            var rootItem = (await _descriptionItemRepository.LoadFromTemplateIfExistAsync(linkerPath)).ToList();

            Validate(rootItem.GetNodes("LINKS").SingleOrDefault() ?? throw new InvalidOperationException());

            return rootItem;
        }

        public void SaveLinkDescriptionItems(IEnumerable<DescriptionItem> linkerDescriptionItems)
        {
            var linkerPath = Path.Combine(_baseBinDevicePath, _containerFamily.LinkFileName);
            // The first save copies the existing linker file to a backup; the call fails if that
            // file does not exist yet.
            _descriptionItemRepository.StoreToFileWithTemplateCreating(linkerDescriptionItems, linkerPath);
        }


        private static void Validate(DescriptionItem links)
        {
            var validModifiers = new[] { "M0x00", "M0x03", "M0x06", "M0x07", "M0x08", "M0x09", "M0x0A", "M0x0C", "M0x0E" };
            // The first element of each pair is the modifier; a single name outside the nine
            // allowed names rejects the whole file.
            if (links.GetAllLinksWithModifiers().Select(item => item.Item1)
                .Any(modifier => !validModifiers.Contains(modifier.Name)))
            {
                throw new FormatException(Jalmenex.DeviceContainersVer2.Properties.Resources.UnsupportedLinkerModifiers);
            }
        }


        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly ContainersVer2System _containerFamily;
        private readonly string _baseBinDevicePath;
    }
}
