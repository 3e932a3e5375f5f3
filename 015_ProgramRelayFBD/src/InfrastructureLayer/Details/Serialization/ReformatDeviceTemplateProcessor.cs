/*
 * Turns a device template import given as file names into one given as streams. It opens the
 * source for reading, creates or truncates the destination, and hands both streams to the next
 * processor, which does the conversion.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Serialization
{
    public sealed class ReformatDeviceTemplateProcessor : IImportDeviceTemplateProcessor<ImportDeviceTemplateCommand>
    {
        private readonly IImportDeviceTemplateProcessor<ImportDeviceTemplateFromStreamCommand> _next;

        public ReformatDeviceTemplateProcessor(IImportDeviceTemplateProcessor<ImportDeviceTemplateFromStreamCommand> next)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
        }

        public async Task Handle(ImportDeviceTemplateCommand command)
        {
            using var source = File.OpenRead(command.SourceFileName);
            // The destination exists before the next processor runs, so a conversion that throws
            // can leave an empty or partly written file. Both streams are closed once the awaited
            // call finishes.
            using var destination = File.Create(command.DestinationFileName);
            await _next.Handle(new ImportDeviceTemplateFromStreamCommand(source, destination));
        }
    }
}
