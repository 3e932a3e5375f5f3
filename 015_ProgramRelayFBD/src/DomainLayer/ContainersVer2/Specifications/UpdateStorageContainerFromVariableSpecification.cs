/*
 * Decides whether a standard variable is written internally and also used externally in a way that
 * calls for updating the storage container. Array elements take in their parent's references as
 * well. Each external reference type is judged by its own rule.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System.Linq;
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

    public sealed class UpdateStorageContainerFromVariableSpecification : DomainTemplates.ISpecification<BaseVariableInfo>
    {
        private UpdateStorageContainerFromVariableSpecification()
        {
        }

        /// <summary>
        /// Stateless singleton; the private constructor leaves Instance as the only way to obtain
        /// it.
        /// </summary>
        public static DomainTemplates.ISpecification<BaseVariableInfo> Instance { get; } = new UpdateStorageContainerFromVariableSpecification();

        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (variableInfo is not StandardVariableInfo)
            {
                return false;
            }

            var variableReferences = variableInfo.GetReferences().ToList();
            // The parent array's references are added, so an internal write or an external use
            // recorded on the parent counts for this element too.
            if (variableInfo is IArrayElementVariableInfo arrayElementVariableInfo)
            {
                variableReferences.AddRange(arrayElementVariableInfo.GetParentReferences());
            }

            // Without at least one internal Write the result is false, whatever the external
            // references are.
            if (!variableReferences.Any(item => item.IsInternal() && item.ReferenceAction == ReferenceAction.Write))
            {
                return false;
            }

            return variableReferences.Any(item =>
            {
                var variableIsUsingInDestContainer = item.IsExternal();
                if (variableIsUsingInDestContainer)
                {
                    // Visualization references must be ReadWrite and container references must be
                    // Read. Command and slave-device references never qualify, and any other
                    // external type throws NotSupportedException. Example: an internal Write plus
                    // a visualization Read gives false, and plus a container Read gives true.
                    return item switch
                    {
                        VariableReferenceFromVisualization => item.ReferenceAction == ReferenceAction.ReadWrite,
                        VariableReferenceFromContainer => item.ReferenceAction == ReferenceAction.Read,
                        VariableAsCommandReferenceFromVariable => false,
                        VariableReferenceFromSlaveDevice => false,
                        _ => throw new System.NotSupportedException()
                    };
                }

                return false;
            });
        }
    }
}
