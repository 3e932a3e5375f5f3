/*
 * Stores a function block's metadata: its unique id, description, author, group name, and the
 * names and descriptions of its variables split into two parallel arrays. From splits the domain
 * variable list into those arrays, and CreateMetaData zips them back together by index.
 */
using System;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;

public class FunctionBlockMetaDataStoreModel : BaseMetaDataStoreModel
{
    #region Properties

    public Guid FunctionBlockUniqueId { get; init; }

    public string? Description { get; init; }

    public string? Author { get; init; }

    public string? GroupName { get; init; }

    public string[]? VariableNames { get; init; }

    public string[]? VariableDescriptions { get; init; }

    #endregion

    #region Methods

    internal static FunctionBlockMetaDataStoreModel From(FunctionBlockMetaData d)
    {
        return new FunctionBlockMetaDataStoreModel
        {
            GroupName = d.MetaData.GroupName,
            Author = d.MetaData.Author,
            Description = d.MetaData.Description,
            FunctionBlockUniqueId = d.FunctionBlockUniqueId,
            VariableNames = d.MetaData.Variables.Select(item => item.VariableName).ToArray()!,
            VariableDescriptions = d.MetaData.Variables.Select(item => item.Description).ToArray()!
        };
    }

    internal FunctionBlockMetaData CreateMetaData()
    {
        return new FunctionBlockMetaData(this.FunctionBlockUniqueId,
            new MetaData(this.Description, this.Author, this.GroupName,
                this.VariableNames!.Select((item, i) => new VariableMetaData(item, this.VariableDescriptions![i],
                    null))));
    }

    #endregion

    public override int Discriminator => 2;
}
