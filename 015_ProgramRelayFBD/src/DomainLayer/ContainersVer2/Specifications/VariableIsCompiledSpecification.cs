/*
 * Tells whether a variable counts as compiled by asking the repository supplied at construction
 * whether it holds the variable's UniqueId. The repository is required, so a null argument throws
 * ArgumentNullException.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System;
    using DomainTemplates;
    using Jalmenex.ProgrammableRelay;

    internal sealed class VariableIsCompiledSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly ICompilingVariableInfoRepository _compileVariableInfoRepo;

        public VariableIsCompiledSpecification(ICompilingVariableInfoRepository compileVariableInfoRepo)
        {
            _compileVariableInfoRepo = compileVariableInfoRepo ??
                                       throw new ArgumentNullException(nameof(compileVariableInfoRepo));
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            return _compileVariableInfoRepo.Contains(entity.UniqueId);
        }
    }
}
