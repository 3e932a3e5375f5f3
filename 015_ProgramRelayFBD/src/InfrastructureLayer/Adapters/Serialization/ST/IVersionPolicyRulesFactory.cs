using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST
{
    /// <summary>
    /// Создает правила для различных случаев создания <see cref="VersionPolicy"/>
    /// </summary>
    public interface IVersionPolicyRulesFactory
    {
        /// <summary>
        /// Создает правила для <see cref="Function"/>
        /// </summary>
        IEnumerable<VersionPolicyRule<Function>> CreateForStFunction();
        /// <summary>
        /// Создает правила для <see cref="FunctionBlock"/>
        /// </summary>
        IEnumerable<VersionPolicyRule<FunctionBlock>> CreateForStFunctionBlock();
    }
}
