/*
 * Holds a function block's descriptive meta data: its description, author, group, variable names
 * and descriptions, and a flag telling whether a password is set, without the password itself or
 * any source code.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

public class FunctionBlockMetaData
{
    public Guid FunctionBlockUniqueId { get; }

    public string Description { get; }

    public string Author { get; }
    
    public string GroupName { get; }

    public IReadOnlyList<string> VariableNames { get; }

    public IReadOnlyList<string> VariableDescriptions { get; }

    public bool HasPassword { get; }
    
    public FunctionBlockMetaData(Guid functionBlockUniqueId, string description, string author, string groupName,
        IReadOnlyList<string> variableNames, IReadOnlyList<string> variableDescriptions, bool hasPassword)
    {
        FunctionBlockUniqueId = functionBlockUniqueId;
        Description = description;
        Author = author;
        GroupName = groupName;
        // Both variable lists are stored by reference as passed.
        VariableNames = variableNames;
        VariableDescriptions = variableDescriptions;
        HasPassword = hasPassword;
    }
}
