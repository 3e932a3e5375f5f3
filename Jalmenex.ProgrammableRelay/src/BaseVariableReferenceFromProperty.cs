namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A link held by a named property of the target.
    /// </summary>
    public abstract class BaseVariableReferenceFromProperty : BaseReferenceToVariableDescriptor
    {
        protected BaseVariableReferenceFromProperty(string propertyName, ReferenceToDocumentType referenceType,
            ReferenceAction referenceAction)
            : base(referenceType, referenceAction)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
