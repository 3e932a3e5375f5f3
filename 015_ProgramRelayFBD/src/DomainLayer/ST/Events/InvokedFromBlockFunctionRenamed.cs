/*
 * Domain event for a renamed function. It carries the function's id, its old and new names, and a
 * list of function block modification labels tied to the rename.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class InvokedFromBlockFunctionRenamed : DomainEvent
{
  public Guid FunctionUId { get; init; }

  public string OldName { get; }

  public string NewName { get; }

  public IReadOnlyList<Guid> FunctionBlockModificationLabels { get; init; }

  public InvokedFromBlockFunctionRenamed(Guid functionUId, string oldName, string newName, IEnumerable<Guid>? functionBlockModificationLabels = null)
  {
    FunctionUId = functionUId;
    OldName = oldName;
    NewName = newName;
    // A null label sequence becomes an empty array, so the list is never null after this
    // constructor; otherwise the sequence is copied.
    FunctionBlockModificationLabels = functionBlockModificationLabels?.ToArray() ?? System.Array.Empty<Guid>(); 
  }


  /// <summary>
  /// This copy constructor shares the source's label list reference. Because the id and labels have
  /// init setters, a caller can copy and then override them in an object initializer.
  /// </summary>
  public InvokedFromBlockFunctionRenamed(InvokedFromBlockFunctionRenamed other)
  {
    OldName = other.OldName;
    NewName = other.NewName;
    FunctionUId = other.FunctionUId;
    FunctionBlockModificationLabels = other.FunctionBlockModificationLabels;
  }
}
