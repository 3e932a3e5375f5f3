/*
 * Turns the stored metadata of an external function component into a FunctionMetaData object, read
 * either from a zip package or from a plain JSON stream. Readers form a chain: this one handles
 * only ComponentTypesEnum.External and passes every other type to the next reader. Both entry
 * points end in Deserialize, which maps the parallel input arrays, the output and the descriptive
 * fields onto the domain object.
 */
using System.IO;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.DomainLayer.ST;
using System.Text.Json;
using System.Threading.Tasks;
using System;
using System.Linq;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources.ST
{
	public sealed class FunctionMetaDataReader : IMetaDataReader
	{
		/// <summary>
		/// Next reader in the chain, null by default; without it any non-external type raises
		/// InvalidOperationException.
		/// </summary>
		private readonly IMetaDataReader _next;
		private readonly JsonSerializerOptions _options;

		public FunctionMetaDataReader(IMetaDataReader next = default)
		{
			_next = next;
			_options = new JsonSerializerOptions
			{
				Converters = { new Adapters.Serialization.JsonConverters.ImageConverter() }
			};
		}

		public async Task<ComponentMetaDataBase> ReadFromZipStreamAsync(Stream stream, ComponentTypesEnum componentType)
		{
			if (componentType != ComponentTypesEnum.External)
			{
				if (_next is null)
					throw new InvalidOperationException();

				return await _next.ReadFromZipStreamAsync(stream, componentType);
			}

			using var metaDataStream = new MemoryStream();

			// Only the entry named "MetaData" is extracted into memory, and the synchronous
			// decompression runs on a thread-pool thread.
			await Task.Run(() => Zipper.Decompress(stream, metaDataStream, "MetaData"));

			return await Deserialize(metaDataStream);
		}
		

		public async Task<ComponentMetaDataBase> ReadFromStreamAsync(Stream stream, ComponentTypesEnum componentType)
		{
			if (componentType != ComponentTypesEnum.External)
			{
				if (_next is null)
					throw new InvalidOperationException();

				return await _next.ReadFromStreamAsync(stream, componentType);
			}

			// Rewinding lets a stream that was already read or written be parsed from its start; a
			// non-seekable stream is read from its current position.
			if (stream.CanSeek)
				stream.Seek(0, SeekOrigin.Begin);

			return await Deserialize(stream);
		}

		private async Task<ComponentMetaDataBase> Deserialize(Stream stream)
		{
			// A JSON null gives no model and becomes InvalidOperationException instead of a null
			// result.
			var storeModel = await JsonSerializer.DeserializeAsync<ExportedFunctionMetaDataStoreModel>(stream, _options) 
				?? throw new InvalidOperationException();

			var metaData = CreateMetaDataFromStoreModel(storeModel);

			return metaData;
		}

		private static FunctionMetaData CreateMetaDataFromStoreModel(ExportedFunctionMetaDataStoreModel storeModel)
		{
			var areArraysInInputs = storeModel.InputArrayRanges is not null
				&& storeModel.InputArrayRanges.Any();

			static bool IsArrayRange(ArrayRangesStoreModel inputArrayRange)
					=> inputArrayRange.Start.Any() && inputArrayRange.End.Any();

			// Inputs are built only when names, display names and types are all present. These
			// arrays and InputArrayRanges are matched by position i, so they must be the same
			// length. Each name is looked up in MetaData.VariableNames to find its description, so
			// every input name is expected to appear there.
			var inputMeta = (storeModel.InputVariableDisplayNames is not null
				&& storeModel.InputVariableNames is not null
				&& storeModel.InputVariableTypes is not null)

				? storeModel.InputVariableNames
					.Select(item => Array.IndexOf(storeModel.MetaData.VariableNames, item))
					.Select((descriptionIndex, i) => areArraysInInputs && IsArrayRange(storeModel.InputArrayRanges[i])
						? ComponentPinMetaData.AsArray(From(storeModel.InputArrayRanges[i]).ToArray(),
							storeModel.InputVariableDisplayNames[i], 
							storeModel.MetaData.VariableDescriptions[descriptionIndex], 
							(Jalmenex.ProgrammableRelay.VariableType)storeModel.InputVariableTypes[i])
						: new ComponentPinMetaData(storeModel.InputVariableDisplayNames[i],
							storeModel.MetaData.VariableDescriptions[descriptionIndex],
							(Jalmenex.ProgrammableRelay.VariableType)storeModel.InputVariableTypes[i]))
					.ToArray()
				: Array.Empty<ComponentPinMetaData>();

			// Without an output display name, Output stays null. Otherwise, non-empty Start and
			// End lists make it an array pin.
			var outputMeta = storeModel.OutputDisplayName is null
				? default
				: storeModel.OutputArrayRanges is not null
					&& storeModel.OutputArrayRanges.Start.Any()
					&& storeModel.OutputArrayRanges.End.Any()
						? ComponentPinMetaData.AsArray(From(storeModel.OutputArrayRanges).ToArray(),
							storeModel.OutputDisplayName, 
							storeModel.MetaData.OutputDescription, 
							(Jalmenex.ProgrammableRelay.VariableType)storeModel.OutputType)
						: new ComponentPinMetaData(storeModel.OutputDisplayName, 
							storeModel.MetaData.OutputDescription, 
							(Jalmenex.ProgrammableRelay.VariableType)storeModel.OutputType);

			var metaData = new FunctionMetaData(inputMeta)
			{
				Author = storeModel.MetaData.Author,
				Description = storeModel.MetaData.Description,
				GroupName = storeModel.MetaData.GroupName,
				HasPassword = storeModel.HasPassword,
				Image = storeModel.Screenshot,
				ModificationLabel = storeModel.ModificationLabel,
				UniqueId = storeModel.MetaData.FunctionUniqueId,
				Output = outputMeta
			};

			// Name and Tags are overwritten only when present; otherwise FunctionMetaData keeps
			// its own values.
			if (storeModel.Name is not null)
				metaData.Name = storeModel.Name;

			if (storeModel.Tags is not null)
				metaData.Tags = storeModel.Tags.ToList();

			// A missing creation time becomes DateTime's default, and a default modification time
			// is not copied at all.
			metaData.CreationDateTime = storeModel.CreationDateTime ?? default;


			if (storeModel.ModificationDateTime != default)
				metaData.ModificationDateTime = storeModel.ModificationDateTime;

			return metaData;
		}

		/// <summary>
		/// Pairs Start[i] with End[i]. For Start [0, 2] and End [3, 5] it yields ArrayRange(0, 3)
		/// and ArrayRange(2, 5), so End must be at least as long as Start.
		/// </summary>
		private static IEnumerable<ArrayRange> From(ArrayRangesStoreModel s)
			=> s.Start.Select((item, i) => new ArrayRange(item, s.End[i]));
	}
}
