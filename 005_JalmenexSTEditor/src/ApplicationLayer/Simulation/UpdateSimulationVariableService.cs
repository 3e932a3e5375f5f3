using System;
using System.Collections.Generic;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	/// <summary>
	/// Keeps what the user set in the simulated variables until the next simulation step reads it:
	/// the values entered, as raw bytes, and which values are fixed against the simulation. A whole
	/// variable and each element of an array are kept apart.
	/// </summary>
	public sealed class UpdateSimulationVariableService
	{
		private const int WholeVariable = -1;

		private readonly Dictionary<(string SourceFileId, string Variable, int Element), byte[]> _userValues = new();
		private readonly HashSet<(string SourceFileId, string Variable, int Element)> _fixedValues = new();

		public void SetNewUserValue(bool value, string sourceFileId, string variableUniqueAttribute) =>
			_userValues[(sourceFileId, variableUniqueAttribute, WholeVariable)] = ToBytes(value);

		public void SetNewUserValue(uint value, string sourceFileId, string variableUniqueAttribute) =>
			_userValues[(sourceFileId, variableUniqueAttribute, WholeVariable)] = BitConverter.GetBytes(value);

		public void SetNewUserValue(float value, string sourceFileId, string variableUniqueAttribute) =>
			_userValues[(sourceFileId, variableUniqueAttribute, WholeVariable)] = BitConverter.GetBytes(value);

		public void SetNewUserValueByIndex(bool value, string sourceFileId, string variableUniqueAttribute, int elementIndex) =>
			_userValues[(sourceFileId, variableUniqueAttribute, elementIndex)] = ToBytes(value);

		public void SetNewUserValueByIndex(uint value, string sourceFileId, string variableUniqueAttribute, int elementIndex) =>
			_userValues[(sourceFileId, variableUniqueAttribute, elementIndex)] = BitConverter.GetBytes(value);

		public void SetNewUserValueByIndex(float value, string sourceFileId, string variableUniqueAttribute, int elementIndex) =>
			_userValues[(sourceFileId, variableUniqueAttribute, elementIndex)] = BitConverter.GetBytes(value);

		public void FixValue(string sourceFileId, string variableUniqueAttribute) =>
			_fixedValues.Add((sourceFileId, variableUniqueAttribute, WholeVariable));

		public void UnfixValue(string sourceFileId, string variableUniqueAttribute) =>
			_fixedValues.Remove((sourceFileId, variableUniqueAttribute, WholeVariable));

		public void FixElementValueByIndex(string sourceFileId, string variableUniqueAttribute, int elementIndex) =>
			_fixedValues.Add((sourceFileId, variableUniqueAttribute, elementIndex));

		public void UnfixElementValueByIndex(string sourceFileId, string variableUniqueAttribute, int elementIndex) =>
			_fixedValues.Remove((sourceFileId, variableUniqueAttribute, elementIndex));

		/// <summary>
		/// The value the user entered, or null when none was entered. Without an element index it
		/// is the whole variable's.
		/// </summary>
		public byte[] GetUserValue(string sourceFileId, string variableUniqueAttribute, int elementIndex = WholeVariable) =>
			_userValues.TryGetValue((sourceFileId, variableUniqueAttribute, elementIndex), out var value) ? value : null;

		public bool IsFixed(string sourceFileId, string variableUniqueAttribute, int elementIndex = WholeVariable) =>
			_fixedValues.Contains((sourceFileId, variableUniqueAttribute, elementIndex));

		/// <summary>
		/// A logical value takes a whole 32-bit word, 1 or 0, as in the simulator.
		/// </summary>
		private static byte[] ToBytes(bool value) => BitConverter.GetBytes(value ? 1u : 0u);
	}
}
