using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A link from some object of the project to a variable: the variable keeps these to know who
    /// uses it, to show where and to drop the links when it goes.
    /// </summary>
    public abstract class BaseReferenceToVariableDescriptor
    {
        protected BaseReferenceToVariableDescriptor(ReferenceToDocumentType referenceType, ReferenceAction referenceAction)
        {
            ReferenceType = referenceType;
            ReferenceAction = referenceAction;
        }

        public ReferenceToDocumentType ReferenceType { get; }

        public ReferenceAction ReferenceAction { get; protected set; }

        /// <summary>
        /// True for a link held by the program itself, in its scheme or a macro.
        /// </summary>
        public bool IsInternal() => ReferenceType == ReferenceToDocumentType.Scheme;

        /// <summary>
        /// True for a link held outside the program: a device, a container, the visualization.
        /// </summary>
        public bool IsExternal() => !IsInternal();

        /// <summary>
        /// Makes the target let go of the variable.
        /// </summary>
        public abstract void ClearReference();

        /// <summary>
        /// Where the target is, as the user sees it.
        /// </summary>
        public abstract string GetPath();

        public abstract bool EqualsTarget(object target);

        /// <summary>
        /// True when the target still works with a variable of the new type. A target that takes
        /// any type keeps this.
        /// </summary>
        public virtual bool CanChangeVariableType(VariableType newType)
        {
            return true;
        }

        /// <summary>
        /// Called when the variable with the given id takes this link, so that the target can
        /// remember it.
        /// </summary>
        public virtual void OnAddedToVariable(Guid variableUniqueId)
        {
        }

        /// <summary>
        /// Called when the variable with the given id lets go of this link.
        /// </summary>
        public virtual void OnRemovedFromVariable(Guid variableUniqueId)
        {
        }
    }
}
