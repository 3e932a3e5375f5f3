/*
 * Holds a function's descriptive meta data: the same fields as for a function block plus a
 * description of the function's single output, and a flag telling whether a password is set.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

public class FunctionMetaData
{
    public Guid FunctionUniqueId { get; }

    public string Description { get; }

    public string Author { get; }

    public string GroupName { get; }

    public string OutputDescription { get;  } 

    public IReadOnlyList<string> VariableNames { get; }

    public IReadOnlyList<string> VariableDescriptions { get; }
    
    public bool HasPassword { get; }


    public FunctionMetaData(Guid functionUniqueId, string description, string author, string groupName, string outputDescription,
        IReadOnlyList<string> variableNames, IReadOnlyList<string> variableDescriptions, bool hasPassword)
    {
        FunctionUniqueId = functionUniqueId;
        Description = description;
        Author = author;
        GroupName = groupName;
        OutputDescription = outputDescription;
        // Both variable lists are stored by reference as passed; nothing is copied or checked.
        VariableDescriptions = variableDescriptions;
        VariableNames = variableNames;
        HasPassword = hasPassword;
    }
}
