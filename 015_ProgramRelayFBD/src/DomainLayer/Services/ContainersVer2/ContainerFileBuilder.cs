/*
 * Rewrites container description files in place with values from matching store models. Each file
 * is read fully and its container name is matched, case-insensitively, against the models. On a
 * match, the descriptor values are updated and the file is overwritten. Files without a match are
 * left untouched.
 */
namespace ProgramRelayFBD.DomainLayer.Services.ContainersVer2
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Jalmenex.DeviceContainersVer2;
	using Jalmenex.DeviceContainersVer2.Services;

	public sealed class ContainerFileBuilder
	{
		private readonly ICollection<string> _fileNames;

		public ContainerFileBuilder(IEnumerable<string> fileNames)
		{
			_fileNames = fileNames.ToList();
		}

		public ContainerFileBuilder Synchronize(IEnumerable<IContainerStoreModel> containerStoreModels)
		{
			// Keys are upper-cased, so two models whose names differ only in case throw
			// ArgumentException.
			var containers = containerStoreModels.ToDictionary(item => item.ContainerName.ToUpperInvariant());
			foreach (var fileName in _fileNames)
			{
				List<DescriptionItem> serializeItems;
				using (var stream = File.OpenRead(fileName))
				{
					serializeItems = DescriptionItemSerializer.Deserialze(stream).ToList();
					// A file with no container name throws, and any remaining files are not
					// processed.
					var containerName = serializeItems.GetContainerName() ?? throw new InvalidOperationException();
                    if (!containers.TryGetValue(containerName.ToUpperInvariant(), out var containerStoreModel))
					{
						// Skipping here also skips the write below, so unmatched files keep their
						// original bytes.
						continue;
					}

					serializeItems.UpdateDescriptorNodeValues(containerStoreModel.GetValues());
				}

				// The read stream is already closed here, so File.Create can truncate and rewrite
				// the same file.
				using (var stream = File.Create(fileName))
				{
					var data = DescriptionItemSerializer.Serialize(serializeItems).ToArray();
					stream.Write(data, 0, data.Length);
				}
			}

			return this;
		}
	}
}
