/*
 * Abstract base for objects that turn a stored variable descriptor into a concrete program
 * variable. Subclasses implement GetVariable against a program and a service provider.
 */
using System;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.Helper
{
    internal abstract class BaseVariableGetter
    {
        protected readonly BaseVariableInfo _variableDescriptor;

        protected BaseVariableGetter(BaseVariableInfo variableDescriptor)
        {
            _variableDescriptor = variableDescriptor;
        }

        internal abstract BaseVariable GetVariable(ProgramCode program, IServiceProvider serviceProvider);
    }
}
