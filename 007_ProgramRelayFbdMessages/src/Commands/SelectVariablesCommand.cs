/*
 * Has the same shape as SelectVariableCommand, for choosing several variables; ToArray takes a
 * snapshot of the criteria, and null criteria throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using ProgramRelayFbd.Messages.Criteria;

namespace ProgramRelayFbd.Messages.Commands
{
	public sealed class SelectVariablesCommand : Command
	{
		public SelectVariablesCommand(Guid currentVariableId, IEnumerable<BaseCriteria> criteria)
		{
			CurrentVariableId = currentVariableId;
			Criteria = criteria.ToArray();
		}

		public Guid CurrentVariableId { get; }
		public BaseCriteria[] Criteria { get; }
	}
}
