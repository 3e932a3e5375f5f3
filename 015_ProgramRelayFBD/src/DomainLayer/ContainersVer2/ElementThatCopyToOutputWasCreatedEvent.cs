/*
 * Event pairing a destination user variable with descriptions of its copies; either constructor
 * ends with a materialized NodeThatDescribeVariable list, the second converting each
 * VariableDescription first.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.General;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
  public sealed class ElementThatCopyToOutputWasCreatedEvent : DomainEvent
  {
    public BaseVariableInfo UserVariable { get; }

    public List<NodeThatDescribeVariable> VariableDescriptions { get; }

    public ElementThatCopyToOutputWasCreatedEvent(BaseVariableInfo destVariable,
      IEnumerable<NodeThatDescribeVariable> variableDescription)
    {
      UserVariable = destVariable;
      // ToList evaluates the sequence once, so the second constructor's Select runs here and
      // readers get a fixed list.
      VariableDescriptions = variableDescription.ToList();
    }

    /// <summary>
    /// The descriptions of the copies take the type of the user variable.
    /// </summary>
    public ElementThatCopyToOutputWasCreatedEvent(BaseVariableInfo destVariable,
      IEnumerable<VariableDescription> variableDescription)
      : this(destVariable, variableDescription.Select(item => NodeThatDescribeVariable.FromVariableDescription(item, destVariable.TypeVariable)))
    {
    }
  }
}
