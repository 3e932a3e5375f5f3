/*
 * Value object that holds the description, author and group name of an ST element, together with
 * metadata for its variables. The variable sequence is copied into an array at construction, so a
 * null sequence throws.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.MetaData;

public sealed class MetaData : ValueObject<MetaData>
{
    public string Description { get; }
    public string Author { get; }
    public string GroupName { get; }
    public IReadOnlyList<VariableMetaData> Variables { get; }

    public MetaData(string description, string author, string groupName, IEnumerable<VariableMetaData> variables)
    {
        Description = description;
        Author = author;
        GroupName = groupName;
        Variables = variables.ToArray();
    }

    /// <summary>
    /// Each variable is yielded as its own attribute after the three strings, so the variables take
    /// part in equality individually rather than as one list reference.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return GroupName;
        yield return Description;
        yield return Author;
        foreach (var variable in Variables)
        {
            yield return variable;
        }
    }

    /// <summary>
    /// Description is not included in this text. Variables are joined with a comma and a space, so
    /// two variables a and b print as "Variables=a, b".
    /// </summary>
    public override string ToString()
    {
        var variablesString = string.Join(", ", Variables.Select(item => item.ToString()));
        return
            $"{nameof(MetaData)} [{nameof(GroupName)}={GroupName}, {nameof(Author)}={Author}, {nameof(Variables)}={variablesString}]";
    }
}
