/*
 * Reads function block metadata for ST components, either from a zipped component or from a plain
 * JSON stream. Readers form a chain: any other component type is passed to the next reader, and
 * InvalidOperationException is thrown when there is no next reader. Both entry points end in
 * Deserialize, which turns the JSON into a store model. That model is then mapped to
 * FunctionBlockMetaData by matching its parallel input and output arrays to pin metadata.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources.ST
{
	using ArrayRangeType = DomainLayer.ST.ArrayRange;

	public class FunctionBlockMetaDataReader : IMetaDataReader
	{
		private readonly IMetaDataReader _next;

		/// <summary>
		/// Created once per reader and reused for every call; it registers the image converter from
		/// the serialization layer.
		/// </summary>
		private readonly JsonSerializerOptions _options;

		public FunctionBlockMetaDataReader(IMetaDataReader next = null)
		{
			_next = next;
			_options = new()
			{
				Converters = { new Adapters.Serialization.JsonConverters.ImageConverter() }
			};
		}

		public async Task<ComponentMetaDataBase> ReadFromZipStreamAsync(Stream stream, ComponentTypesEnum componentType)
		{
			if (componentType is not ComponentTypesEnum.ST)
			{
				if (_next is not null)
				{
					return await _next.ReadFromZipStreamAsync(stream, componentType);
				}

				throw new InvalidOperationException();
			}

			using MemoryStream metaDataStream = new();
			// Decompression runs on the thread pool with the "MetaData" name and fills the
			// in-memory stream. That stream is then deserialized and disposed when the method
			// exits.
			await Task.Run(() => Zipper.Decompress(stream, metaDataStream, "MetaData"));

			return await Deserialize(metaDataStream);
		}

		public async Task<ComponentMetaDataBase> ReadFromStreamAsync(Stream stream, ComponentTypesEnum componentType)
		{
			if (componentType is not ComponentTypesEnum.ST)
			{
				if (_next is not null)
				{
					return await _next.ReadFromStreamAsync(stream, componentType);
				}

				throw new InvalidOperationException();
			}

			// Rewinds seekable streams so the JSON is read from its start. A non-seekable stream
			// is read from its current position.
			if (stream.CanSeek)
			{
				stream.Seek(0, SeekOrigin.Begin);
			}

			return await Deserialize(stream);
		}

		private async Task<ComponentMetaDataBase> Deserialize(Stream stream)
		{
			ExportedFunctionBlockMetaDataStoreModel? storeModel =
				await JsonSerializer.DeserializeAsync<ExportedFunctionBlockMetaDataStoreModel>(stream, _options);
			// A JSON null yields a null model, which becomes an InvalidOperationException rather
			// than a null result.
			return CreateMetaDataFromStoreModel(storeModel ?? throw new InvalidOperationException());
		}

		private static FunctionBlockMetaData CreateMetaDataFromStoreModel(ExportedFunctionBlockMetaDataStoreModel storeModel)
		{
			// Array pins are considered only when the matching range list exists and has at least
			// one entry.
			bool areArraysInInputs = storeModel.InputArrayRanges is not null
			                         && storeModel.InputArrayRanges.Any();
			bool areArraysInOutputs = storeModel.OutputArrayRanges is not null
			                          && storeModel.OutputArrayRanges.Any();

			// Pins are built only when names, display names and types are all present; otherwise
			// the result is an empty array. Position i links the parallel arrays, while each
			// description is looked up by variable name. For example, with InputVariableNames
			// ["b","a"] and VariableNames ["a","b"], pin 0 takes its display name and type from
			// index 0 but its description from VariableDescriptions[1].
			ComponentPinMetaData[] inputs = storeModel.InputVariableDisplayNames is not null
			                                && storeModel.InputVariableNames is not null
			                                && storeModel.InputVariableTypes is not null
				? storeModel.InputVariableNames
					.Select(item => Array.IndexOf(storeModel.MetaData.VariableNames, item))
					.Select((descriptionIndex, i) =>
						areArraysInInputs && IsArray(storeModel.InputArrayRanges[i])
							? ComponentPinMetaData.AsArray(From(storeModel.InputArrayRanges[i]).ToArray(),
								storeModel.InputVariableDisplayNames[i],
								storeModel.MetaData.VariableDescriptions[descriptionIndex],
								(VariableType)storeModel.InputVariableTypes[i])
							: new(storeModel.InputVariableDisplayNames[i],
								storeModel.MetaData.VariableDescriptions[descriptionIndex],
								(VariableType)storeModel.InputVariableTypes[i]))
					.ToArray()
				: Array.Empty<ComponentPinMetaData>();
			
			// Mirrors the input mapping, using the output arrays and the output range list.
			ComponentPinMetaData[] outputs = storeModel.OutputVariableDisplayNames is not null
			                                 && storeModel.OutputVariableNames is not null
			                                 && storeModel.OutputVariableTypes is not null
				? storeModel.OutputVariableNames
					.Select(item => Array.IndexOf(storeModel.MetaData.VariableNames, item))
					.Select((descriptionIndex, i) =>
						areArraysInOutputs && IsArray(storeModel.OutputArrayRanges[i])
							? ComponentPinMetaData.AsArray(From(storeModel.OutputArrayRanges[i]).ToArray(),
								storeModel.OutputVariableDisplayNames[i],
								storeModel.MetaData.VariableDescriptions[descriptionIndex],
								(VariableType)storeModel.OutputVariableTypes[i])
							: new(storeModel.OutputVariableDisplayNames[i],
								storeModel.MetaData.VariableDescriptions[descriptionIndex],
								(VariableType)storeModel.OutputVariableTypes[i]))
					.ToArray()
				: Array.Empty<ComponentPinMetaData>();

			FunctionBlockMetaData metaData = new(inputs, outputs)
			{
				Author = storeModel.MetaData.Author,
				Description = storeModel.MetaData.Description,
				GroupName = storeModel.MetaData.GroupName,
				Image = storeModel.Screenshot,
				HasPassword = storeModel.HasPassword,
				ModificationLabel = storeModel.ModificationLabel,
				UniqueId = storeModel.MetaData.FunctionBlockUniqueId
			};
			
			// Name and Tags are copied only when present, so a missing value keeps the initial
			// value of FunctionBlockMetaData.
			if (storeModel.Name is not null)
			{
				metaData.Name = storeModel.Name;
			}

			if (storeModel.Tags is not null)
			{
				metaData.Tags = storeModel.Tags.ToList();
			}

			// A missing creation time becomes the type's default value. ModificationDateTime is
			// copied only when it differs from its default.
			metaData.CreationDateTime = storeModel.CreationDateTime ?? default;

			if (storeModel.ModificationDateTime != default)
			{
				metaData.ModificationDateTime = storeModel.ModificationDateTime;
			}

			return metaData;
		}
		
		/// <summary>
		/// A range counts as an array only when both Start and End have elements.
		/// </summary>
		private static bool IsArray(ArrayRangesStoreModel arrayRange)
			=> arrayRange.Start.Any() && arrayRange.End.Any();
		
		/// <summary>
		/// Pairs Start[i] with End[i] to make one range per dimension, so Start [0,1] and End [3,4]
		/// give (0,3) and (1,4).
		/// </summary>
		private static System.Collections.Generic.IEnumerable<ArrayRangeType> From(ArrayRangesStoreModel s)
			=> s.Start.Select((item, i) => new ArrayRangeType(item, s.End[i]));
	}
}
