/*
 * Flags PID regulator elements for deletion when the new target platform cannot run them. The rule
 * keeps a snapshot of the drawing documents taken at construction. After the optional previous
 * processor in the chain has run, it raises a deferred PidRegToDeleteFoundEvent. That happens only
 * when a document contains a PID regulator and the target device lacks support for one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition
{
    public class PidRegElementRule : IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly IReadOnlyList<DrawingDocument> _drawingDocuments;
        private readonly ISpecification<DeviceDescription> _pidRegSupportSpecification;
        private readonly DocumentWithPidRegSpecification _documentWithPidRegSpecification;
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

        public PidRegElementRule(IEnumerable<DrawingDocument> drawingDocuments,
            ISpecification<DeviceDescription> pidRegSupportSpecification,
            DocumentWithPidRegSpecification documentWithPidRegSpecification,
            IExecuteChangeTargetPlatformRuleProcessor processor = null)
        {
            // ToList copies the sequence once, so later changes to the source do not affect the
            // check; a null sequence makes ToList throw ArgumentNullException.
            _drawingDocuments = drawingDocuments.ToList();
            _pidRegSupportSpecification = pidRegSupportSpecification ?? throw new ArgumentNullException(nameof(pidRegSupportSpecification));
            _documentWithPidRegSpecification = documentWithPidRegSpecification ?? throw new ArgumentNullException(nameof(documentWithPidRegSpecification));
            _processor = processor;
        }
        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_processor != null)
            {
                await _processor.Handle(command);
            }

            // The event carries no data; it only signals that a deletion is needed.
            if (IsNeedToRemovePidRegElementFromProject(command.DeviceDescription))
            {
                DomainEvents.RaiseWithDeferredCreation(() => new PidRegToDeleteFoundEvent());
            }
        }

        private bool IsNeedToRemovePidRegElementFromProject(DeviceDescription targetDevice)
        {
            // Both conditions must hold: with a PID element present and support missing the result
            // is true, while a device that supports PID or a project with no PID element gives
            // false. Any stops at the first matching document.
            return _drawingDocuments.Any(document => _documentWithPidRegSpecification.IsSatisfied(document)) &&
                !_pidRegSupportSpecification.IsSatisfied(targetDevice);
        }
    }
}
