/*
 * Turns simulated variable data into view models for the editor's variable grid. Both public
 * methods map each variable through Create and then append one scalar view model per array element
 * tag. Create splits an array's raw bytes into per-element words. CreateSingle reads a scalar's
 * bytes as one little-endian word and picks the view model by the variable's ST type. Every view
 * model gets the source file id, the variable's unique attribute and the shared update service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Infrastructure.Adapters.Converters;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels;
using StParser.Types;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation
{
	/// <summary>
	/// Makes the view model that fits each simulated variable's type, starting from the value the
	/// simulation gives.
	/// </summary>
	internal sealed class SimulationVariableViewModelFactory
	{
		private readonly UpdateSimulationVariableService _updateVariableService;
		private readonly TimeValueConverter _timeValueConverter;
		private readonly DateTimeValueConverter _dateTimeValueConverter;

		public SimulationVariableViewModelFactory(
			UpdateSimulationVariableService updateVariableService,
			TimeValueConverter timeValueConverter,
			DateTimeValueConverter dateTimeValueConverter)
		{
			_updateVariableService = updateVariableService;
			_timeValueConverter = timeValueConverter;
			_dateTimeValueConverter = dateTimeValueConverter;
		}

		public IEnumerable<BaseVariableViewModel> CreateFunctionVariablesViewModels(
			IEnumerable<SimulatedFunctionVariableData> functionVariables,
			IEnumerable<ArrayElementTagData> arrayElementInvocations,
			string sourceFileId)
		{
			// Unlike block variables, function variables are not filtered. The Select is deferred,
			// so a type CreateSingle cannot map throws NotSupportedException only when the result
			// is enumerated.
			return functionVariables
				.Select(item => Create(sourceFileId, item))
				.Concat(CreateTags(arrayElementInvocations, sourceFileId));
		}

		/// <summary>
		/// A variable holding another block's instance has no value to show and gets no view
		/// model.
		/// </summary>
		public IEnumerable<BaseVariableViewModel> CreateFbVariablesViewModels(
			IEnumerable<SimulatedFbVariableData> functionBlockVariables,
			IEnumerable<ArrayElementTagData> arrayElementInvocations,
			string sourceFileId)
		{
			// The filter runs before Create, so a type Create cannot map is dropped here instead
			// of throwing.
			return functionBlockVariables
				.Where(item => item.Type is ArrayType || StType.IsDefaultType(item.Type))
				.Select(item => Create(sourceFileId, item))
				.Concat(CreateTags(arrayElementInvocations, sourceFileId));
		}

		private IEnumerable<BaseVariableViewModel> CreateTags(IEnumerable<ArrayElementTagData> tags, string sourceFileId)
		{
			return tags.Select(item => CreateSingle(sourceFileId, item.UniqueAttribute, item.ElementType, item.Value));
		}

		/// <summary>
		/// An array's bytes are split into equal parts, one per element; its index starts at the
		/// first range's start.
		/// </summary>
		private BaseVariableViewModel Create(string sourceFileId, SimulatedVariableData variable)
		{
			var (uniqueAttribute, name, type, value) = (variable.UniqueAttribute, variable.Name, variable.Type, variable.Value);
			if (!(type is ArrayType arrayType))
				return CreateSingle(sourceFileId, uniqueAttribute, type, value);

			// Integer division: 12 bytes over a 3-element array give 4 bytes per element, and
			// bytes left over by an uneven split are ignored. An element wider than 4 bytes is cut
			// to its first 4 by ToWord.
			var elementSize = value.Length / arrayType.GetLength();
			var elements = Enumerable.Range(0, arrayType.GetLength())
				.Select(i => ToWord(value, i * elementSize, elementSize))
				.ToArray();
			// Only the first range's start is passed on as the displayed starting index.
			var startIndex = arrayType.Ranges[0].Start;

			if (arrayType.ElementType == StType.Bool)
				return new BooleanArrayVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, name, type.Name, elements.Select(item => item != 0).ToArray(), startIndex);
			if (arrayType.ElementType == StType.Int)
				return new UdintArrayVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, name, type.Name, elements, startIndex);
			// The word's bits are reinterpreted as a single-precision float, not converted, so
			// word 0x3F800000 shows as 1.0.
			if (arrayType.ElementType == StType.Real)
				return new RealArrayVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, name, type.Name, elements.Select(ToReal).ToArray(), startIndex);

			// Arrays of any other element type are not mapped and throw with the type name.
			throw new NotSupportedException(type.Name);
		}

		private BaseVariableViewModel CreateSingle(string sourceFileId, string uniqueAttribute, StType type, byte[] value)
		{
			// The whole value becomes one word: a one-byte BOOL of 1 reads as 1, and bytes 2A 00
			// 00 00 read as 42.
			var word = ToWord(value, 0, value.Length);

			if (type == StType.Bool)
				return new BooleanVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, word != 0);
			if (type == StType.Int)
				return new UdintVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, word);
			if (type == StType.Real)
				return new RealVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, ToReal(word));
			if (type == StType.Time)
				return new TimeVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, _timeValueConverter, word);
			// Matched through AreEquivalent rather than ==, so an equivalent type that is not the
			// same instance also lands here.
			if (type.AreEquivalent(StType.DateTimeSince2000))
				return new DateTimeVariableViewModel(sourceFileId, uniqueAttribute, _updateVariableService, _dateTimeValueConverter, word);

			throw new NotSupportedException(type.Name);
		}

		/// <summary>
		/// Up to four little-endian bytes as one word; fewer bytes are padded with zeros.
		/// </summary>
		private static uint ToWord(byte[] bytes, int offset, int count)
		{
			var word = new byte[4];
			// Array.Copy throws when offset plus the copied count runs past the end of bytes.
			Array.Copy(bytes, offset, word, 0, Math.Min(count, 4));
			return BitConverter.ToUInt32(word, 0);
		}

		/// <summary>
		/// GetBytes and ToSingle use the same machine byte order, so the round trip keeps the bit
		/// pattern.
		/// </summary>
		private static float ToReal(uint word) => BitConverter.ToSingle(BitConverter.GetBytes(word), 0);
	}
}
