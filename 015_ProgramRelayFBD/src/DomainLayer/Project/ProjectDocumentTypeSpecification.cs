/*
 * Singleton specification that is satisfied only by the exact DrawingDocument type. Derived and
 * unrelated types are rejected.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Project
{
    public sealed class ProjectDocumentTypeSpecification : ISpecification<Type>
    {
        private ProjectDocumentTypeSpecification()
        {
        }

        public bool IsSatisfied(Type documentType)
        {
            return documentType == typeof(DrawingDocument);
        }

        public static ProjectDocumentTypeSpecification Instance { get; } = new ProjectDocumentTypeSpecification();
    }
}
