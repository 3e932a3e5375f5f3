/*
 * Imports a function, either from a ".fst" archive file or from clipboard data, and passes other
 * input to an optional next processor in a chain. A file first has an in-memory copy checked for
 * compatibility, then its "Template" entry is decompressed. Clipboard bytes are deserialized
 * directly. Both paths fill the shared element serializer and add the functions it holds under one
 * event dispatcher. The FunctionAdded handler stays registered until those events have been
 * dispatched.
 */
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using DomainTemplates;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST
{
   internal class DeserializeFunctionProcessor :
      IImportComponentFromFileProcessor,
      IImportComponentFromClipboardProcessor
   {
      /// <summary>
      /// Only the compatibility service is null-checked. A null next processor means unmatched
      /// commands are dropped.
      /// </summary>
      public DeserializeFunctionProcessor(IFunctionSerializer functionSerializer,
                                          IDomainEventAsyncHandler<FunctionAdded> functionAddedEventHandler,
                                          IZipArchive zipArchive,
                                          IStProgramElementSerializer programElementSerializer,
                                          ICheckImportDataForCompatibilityService checkImportDataForCompatibilityService,
                                          IImportComponentFromFileProcessor nextImportFromFileProcessor = default,
                                          IImportComponentFromClipboardProcessor nextImportFromClipboardProcessor = default)
      {
         _functionSerializer = functionSerializer;
         _functionAddedEventHandler = functionAddedEventHandler;
         _zipArchive = zipArchive;
         _programElementSerializer = programElementSerializer;
         _checkImportDataForCompatibilityService = checkImportDataForCompatibilityService ?? throw new ArgumentNullException(nameof(checkImportDataForCompatibilityService));
         _nextImportFromFileProcessor = nextImportFromFileProcessor;
         _nextImportFromClipboardProcessor = nextImportFromClipboardProcessor;
      }

      public async Task Import(ImportFromFileCommand command)
      {
         // The case-insensitive comparison accepts ".FST" as well as ".fst"; any other extension
         // goes down the chain.
         if (!string.Equals(command.FileExtension, ".fst", StringComparison.OrdinalIgnoreCase))
         {
            if (_nextImportFromFileProcessor is not { })
               return;

            await _nextImportFromFileProcessor.Import(command);

            return;
         }

         // If CheckVersion throws, nothing is decompressed or added.
         await CheckImportDataForCompatibility(command.FileStream);
         await DeserializeFunctionFromFile(command.FileStream);
      }

      /// <summary>
      /// A null FunctionData means the clipboard content is not a function, so the command goes to
      /// the next clipboard processor or completes without work.
      /// </summary>
      public Task Import(ImportFromClipboardCommand command)
      {
         if (command.FunctionData is null)
         {
            if (_nextImportFromClipboardProcessor is not null)
               return _nextImportFromClipboardProcessor.Import(command);

            return Task.CompletedTask;
         }

         // ToArray copies the clipboard bytes into a new array, which backs the MemoryStream used
         // for deserialization.
         return DeserializeFunctionFromClipboard(command.FunctionData.Data.ToArray());
      }

      /// <summary>
      /// The whole file is copied into memory for the service, and the copy is disposed once the
      /// check ends.
      /// </summary>
      private async Task CheckImportDataForCompatibility(System.IO.Stream archiveStream)
      {
         using var stream = new System.IO.MemoryStream();

         await archiveStream.CopyToAsync(stream);
         await _checkImportDataForCompatibilityService.CheckVersion(stream);
      }

      private async Task DeserializeFunctionFromFile(System.IO.Stream archiveStream)
      {
         using var stream = new System.IO.MemoryStream();

         // Extracts the "Template" entry, which SerializeFunctionProcessor writes the element JSON
         // under.
         _zipArchive.Decompress(archiveStream, stream, "Template");

         await DeserializeFunction(stream);
      }

      private async Task DeserializeFunctionFromClipboard(byte[] clipboardData)
      {
         using var stream = new System.IO.MemoryStream(clipboardData);

         await DeserializeFunction(stream);
      }

      /// <summary>
      /// The handler registration is disposed only after Dispatch completes, so FunctionAdded
      /// events raised while adding still reach the handler. Functions are added only after the
      /// stream has been fully deserialized.
      /// </summary>
      private async Task DeserializeFunction(System.IO.Stream stream)
      {
         var eventDispatcher = DomainEvents.CreateEventDispatcher();
         using var _ = DomainEvents.RegisterAsyncHandler<FunctionAdded>(_functionAddedEventHandler.Handle);

         await _programElementSerializer.DeserializeFromStream(stream);
         _functionSerializer.AddAsNewFrom(_programElementSerializer, eventDispatcher);

         await eventDispatcher.Dispatch();
      }

      /// <summary>
      /// Fields are set once in the constructor and reused for every import.
      /// </summary>
      private readonly IFunctionSerializer _functionSerializer;
      private readonly IStProgramElementSerializer _programElementSerializer;
      private readonly IDomainEventAsyncHandler<FunctionAdded> _functionAddedEventHandler;
      private readonly IZipArchive _zipArchive;
      private readonly IImportComponentFromFileProcessor _nextImportFromFileProcessor;
      private readonly IImportComponentFromClipboardProcessor _nextImportFromClipboardProcessor;
      private readonly ICheckImportDataForCompatibilityService _checkImportDataForCompatibilityService;
   }
}
