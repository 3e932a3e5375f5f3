/*
 * Chain link that handles SelectVariableInTableCommand. It opens the editor that matches the
 * element's kind on a clone of the element's single variable descriptor. The result is written
 * back only if it differs, and the drawing is flagged for a program update when the variable or
 * its network value pointer changed. Other commands go to the next processor, or complete at once
 * when there is none.
 */
using System.Threading.Tasks;
using System.Threading;
using Jalmenex.ProgrammableRelay;
using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer;
using Jalmenex.ExternalInterfaces.Domain;
using Jalmenex.ExternalInterfaces.Interfaces;
using Nevron.Diagram;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal class SelectVariableInTableCommandProcessor : ICommandAsyncProcessor<HyperLinkCommand>
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly ICommandAsyncProcessor<HyperLinkCommand> _next;

        public SelectVariableInTableCommandProcessor(
            IProjectSettingsModelRepository projectSettingsModelRepo,
            ICommandAsyncProcessor<HyperLinkCommand> next = null)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
            _next = next;
        }

        public Task Handle(HyperLinkCommand command, CancellationToken token = default)
        {
            if (command is not SelectVariableInTableCommand commandSelectVariable)
            {
                // With no next processor, an already completed task is returned, so unhandled
                // commands finish silently.
                return _next is null ? Task.FromResult(true) : _next.Handle(command, token);
            }

            IVariableDescriptorContainer element = commandSelectVariable.Element
                as IVariableDescriptorContainer ?? throw new InvalidOperationException();

            // Single throws unless the element exposes exactly one variable descriptor.
            var currVariableDescriptor = element.GetVariableDescriptors().Single();

            // The descriptor must implement ICloneable. The editor receives a copy, so the later
            // Equals comparison is against the unedited state.
            var existVariableInfo = (BaseVariableInfo)(currVariableDescriptor as ICloneable
                ?? throw new InvalidOperationException()).Clone();

            // Variables that are not network variables compare with the default value pointer.
            NetworkVariableValuePointer existValuePointer = (existVariableInfo as INetworkVariableInfo)?
                .GetValuePointer() ?? default;

            BaseVariableInfo newVariableInfo = SelectVariableInfo(existVariableInfo, commandSelectVariable.Element);

            // The static Equals also handles a null result from an editor.
            bool variableInfoHasChanged = !Equals(newVariableInfo, existVariableInfo);

            if (variableInfoHasChanged)
            {
                element.SetVariableDescriptor(null, newVariableInfo);
            }

            NetworkVariableValuePointer newValuePointer = (existVariableInfo as INetworkVariableInfo)?
                .GetValuePointer() ?? default;

            bool valuePointerHasChanged = 
                !Equals(existValuePointer, newValuePointer);

            // The update request is sent only when the drawing implements
            // IUpdateUserProgramService.
            if (variableInfoHasChanged || valuePointerHasChanged)
            {
                (commandSelectVariable.Element.Drawing
                    as IUpdateUserProgramService)?.SetNeedUpdateProgram();
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// The first matching element type picks the editor. The network editors also receive the
        /// project settings repository, and any other element type throws NotSupportedException.
        /// </summary>
        private BaseVariableInfo SelectVariableInfo(BaseVariableInfo existVariableInfo, Element element)
        {
            return element switch
            {
                ElementVariable elementVariable =>
                     VariableEditor.EditVariableProperty(existVariableInfo, elementVariable!.Property),

                ElementNetReading elementNetReading =>
                     NetworkVariableEditor.EditVariableProperty(existVariableInfo,
                        ((ElementNetReading.PropertyElementNet)elementNetReading.Property)!,
                        _projectSettingsModelRepo),

                ElementThatContainsUnusedVariables elementThatContainsUnusedVariables =>
                     NetworkVariableEditor.EditUnusedVariableProperty(existVariableInfo, _projectSettingsModelRepo, elementThatContainsUnusedVariables),

                _ => throw new NotSupportedException(),
            };
        }
    }
}
