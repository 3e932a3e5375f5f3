/*
 * Holds the stored state of a function block: its inputs, outputs, name, password, lock flag,
 * source code, variables, nested instances and identifying Guids. The constructor copies each
 * incoming sequence into an array except NestedInvokedElements, which keeps the caller's
 * collection, and IsLocked is the only property that can change afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ST;

public sealed class FunctionBlockSnapshot
{
    public Guid Id { get; }
    public FunctionBlockInputSnapshot[] Inputs { get; }
    public FunctionBlockOutputSnapshot[] Outputs { get; }
    public string Name { get; }
    public Password Password { get; }
    /// <summary>
    /// This is the only settable property, so a snapshot can be locked or unlocked without being
    /// rebuilt.
    /// </summary>
    public bool IsLocked { get; set; }
    public string SourceCode { get; }
    public Guid ApiModificationId { get; }
    public FunctionalBlockVariableSnapshot[] VariableSnapshots { get; }
    public int[] VariableIndexes { get; }
    public VariableAsFbInstanceSnapshot[] FbInstances { get; }
    public int[] FbInstanceIndexes { get; }
    public Guid ModificationLabel { get; }
    public IReadOnlyCollection<Guid> NestedInvokedElements { get; }
    public DateTime? CreationDateTime { get; }

    public FunctionBlockSnapshot(Guid id,
        IReadOnlyCollection<FunctionBlockInputSnapshot> inputs,
        IReadOnlyCollection<FunctionBlockOutputSnapshot> outputs,
        string name, Password password, bool isLocked, string sourceCode, Guid lastModificationId,
        IEnumerable<FunctionalBlockVariableSnapshot> variableSnapshots, IEnumerable<int> variableIndexes,
        IEnumerable<VariableAsFbInstanceSnapshot> fbInstances, IEnumerable<int> fbInstanceIndexes,
        Guid modificationLabel, IReadOnlyCollection<Guid> nestedInvokedElements, DateTime? creationDateTime)
    {
        // An empty Guid label is refused with ArgumentNullException; Id and lastModificationId get
        // no such check.
        if (modificationLabel == default) throw new ArgumentNullException(nameof(modificationLabel));
        Id = id;
        Inputs = inputs.ToArray();
        Outputs = outputs.ToArray();
        Name = name;
        SourceCode = sourceCode;
        // The constructor's lastModificationId parameter is stored in ApiModificationId.
        ApiModificationId = lastModificationId;
        ModificationLabel = modificationLabel;
        NestedInvokedElements = nestedInvokedElements;
        CreationDateTime = creationDateTime;
        // ToArray reads each sequence once, so lazy sources are enumerated here rather than on
        // later access.
        VariableIndexes = variableIndexes.ToArray();
        FbInstanceIndexes = fbInstanceIndexes.ToArray();
        FbInstances = fbInstances.ToArray();
        VariableSnapshots = variableSnapshots.ToArray();
        Password = password;
        IsLocked = isLocked;
    }
}
