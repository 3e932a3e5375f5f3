/*
 * Singleton specification that holds only when the type is exactly Macro, so subclasses of Macro
 * do not satisfy it.
 */
using System;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    internal class MacroDocumentTypeSpecification : DomainTemplates.ISpecification<Type>
    {
        private MacroDocumentTypeSpecification()
        {
        }
        
        public static MacroDocumentTypeSpecification Instance { get; } = new MacroDocumentTypeSpecification();
        
        public bool IsSatisfied(Type documentType) => documentType == typeof(Macro);
    }
}
