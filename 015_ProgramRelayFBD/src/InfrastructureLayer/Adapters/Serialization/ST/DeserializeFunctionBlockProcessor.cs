/*
 * Imports a function block, either from a ".fbst" archive file or from clipboard data, and hands
 * any other input to an optional next processor in a chain. For a file, a copy of the stream first
 * goes to the compatibility service. The "Template" entry is then decompressed from the same
 * stream. Both sources end in DeserializeFunctionBlock. It loads program elements into the shared
 * element serializer, adds function blocks and then functions under one event dispatcher, and
 * dispatches their events. The domain event handlers are registered only for the length of that
 * call.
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
   internal class DeserializeFunctionBlockProcessor :
      IImportComponentFromFileProcessor,
      IImportComponentFromClipboardProcessor
   {
      /// <summary>
      /// Only the compatibility service is null-checked. The two next processors default to null,
      /// and a null next processor ends the chain for that kind of import.
      /// </summary>
      public DeserializeFunctionBlockProcessor(IDomainEventAsyncHandler<FunctionBlockAdded> functionBlockAddedEventHandler,
                                               IFunctionBlockSerializer functionBlockSerializer,
                                               IStProgramElementSerializer programElementSerializer,
                                               IZipArchive zipArchive,
                                               IFunctionSerializer functionSerializer,
                                               IDomainEventHandler<InvokedFromBlockFunctionRenamed> functionRenamedEventHandler,
                                               ICheckImportDataForCompatibilityService checkImportDataForCompatibilityService,
                                               IImportComponentFromFileProcessor nextImportFromFileProcessor = default,
                                               IImportComponentFromClipboardProcessor nextImportFromClipboardProcessor = default)
      {
         _functionBlockAddedEventHandler = functionBlockAddedEventHandler;
         _functionBlockSerializer = functionBlockSerializer;
         _programElementSerializer = programElementSerializer;
         _zipArchive = zipArchive;
         _functionSerializer = functionSerializer;
         _functionRenamedEventHandler = functionRenamedEventHandler;
         _checkImportDataForCompatibilityService = checkImportDataForCompatibilityService ?? throw new ArgumentNullException(nameof(checkImportDataForCompatibilityService));
         _nextImportFromFileProcessor = nextImportFromFileProcessor;
         _nextImportFromClipboardProcessor = nextImportFromClipboardProcessor;
      }

      /// <summary>
      /// The extension is compared case-insensitively, so ".FBST" and ".fbst" both match. Any other
      /// extension is forwarded, or ignored if there is no next file processor.
      /// </summary>
      public async Task Import(ImportFromFileCommand command)
      {
         if (!string.Equals(command.FileExtension, ".fbst", StringComparison.OrdinalIgnoreCase))
         {
            // The empty property pattern "is not { }" is true only when the reference is null.
            if (_nextImportFromFileProcessor is not { })
               return;

            await _nextImportFromFileProcessor.Import(command);

            return;
         }

         // The version check must finish before decompression. If CheckVersion throws, the import
         // stops before any element is read.
         await CheckImportDataForCompatibility(command.FileStream);
         await DeserializeFunctionBlockFromFile(command.FileStream);
      }

      /// <summary>
      /// A null FunctionBlockData means the clipboard holds some other kind of component, so the
      /// command goes to the next clipboard processor or completes doing nothing.
      /// </summary>
      public Task Import(ImportFromClipboardCommand command)
      {
         if (command.FunctionBlockData is null)
         {
            if (_nextImportFromClipboardProcessor is not null)
               return _nextImportFromClipboardProcessor.Import(command);

            return Task.CompletedTask;
         }

         return DeserializeFunctionBlockFromClipboard(command.FunctionBlockData.Data.ToArray());
      }

      /// <summary>
      /// Registers two handlers and returns one remover covering both, so disposing it unregisters
      /// both. The rename handler rebuilds each event with the modification labels of every
      /// FunctionBlockStoreModel held by the element serializer. Those labels are read when the
      /// event is raised, after deserialization has filled the serializer.
      /// </summary>
      private DomainEvents.DomainEventRegistrationRemover RegisterDomainEventHandlers()
      {
         return DomainEvents.RegisterAsyncHandler<FunctionBlockAdded>(_functionBlockAddedEventHandler.Handle)
                            .Union(DomainEvents.RegisterHandler<InvokedFromBlockFunctionRenamed>(ev =>
                                                                                                 {
                                                                                                    _functionRenamedEventHandler.Handle(
                                                                                                       new InvokedFromBlockFunctionRenamed(ev)
                                                                                                       {
                                                                                                          FunctionBlockModificationLabels = _programElementSerializer.Get<Serialization.StoreModels.ST.FunctionBlockStoreModel>().Select(item => item.ModificationLabel).ToArray()
                                                                                                       });
                                                                                                 }));
      }

      /// <summary>
      /// The service receives an in-memory copy of the whole file. The copy is disposed as soon as
      /// the check completes.
      /// </summary>
      private async Task CheckImportDataForCompatibility(System.IO.Stream archiveStream)
      {
         using var stream = new System.IO.MemoryStream();

         await archiveStream.CopyToAsync(stream);
         await _checkImportDataForCompatibilityService.CheckVersion(stream);
      }

      private async Task DeserializeFunctionBlockFromFile(System.IO.Stream archiveStream)
      {
         using var stream = new System.IO.MemoryStream();

         // "Template" is the entry name that SerializeFunctionBlockProcessor writes the program
         // element JSON under.
         _zipArchive.Decompress(archiveStream, stream, "Template");

         await DeserializeFunctionBlock(stream);
      }

      /// <summary>
      /// Clipboard bytes are raw program element data. They are neither decompressed nor
      /// version-checked.
      /// </summary>
      private async Task DeserializeFunctionBlockFromClipboard(byte[] clipboardData)
      {
         using var stream = new System.IO.MemoryStream(clipboardData);

         await DeserializeFunctionBlock(stream);
      }

      /// <summary>
      /// The order is fixed: create the dispatcher, register the handlers, deserialize, add blocks
      /// before functions, then dispatch. The using declaration disposes the registration only
      /// after Dispatch has been awaited, so the handlers are still active when the events fire.
      /// </summary>
      private async Task DeserializeFunctionBlock(System.IO.Stream stream)
      {
         var eventDispatcher = DomainEvents.CreateEventDispatcher();
         using var _ = RegisterDomainEventHandlers();

         await _programElementSerializer.DeserializeFromStream(stream);
         _functionBlockSerializer.AddAsNewFrom(_programElementSerializer, eventDispatcher);
         _functionSerializer.AddAsNewFrom(_programElementSerializer, eventDispatcher);

         await eventDispatcher.Dispatch();
      }

      /// <summary>
      /// All dependencies are injected once and shared by every import this instance performs.
      /// </summary>
      private readonly IFunctionBlockSerializer _functionBlockSerializer;
      private readonly IDomainEventAsyncHandler<FunctionBlockAdded> _functionBlockAddedEventHandler;
      private readonly IDomainEventHandler<InvokedFromBlockFunctionRenamed> _functionRenamedEventHandler;
      private readonly IStProgramElementSerializer _programElementSerializer;
      private readonly IZipArchive _zipArchive;
      private readonly IFunctionSerializer _functionSerializer;
      private readonly IImportComponentFromClipboardProcessor _nextImportFromClipboardProcessor;
      private readonly IImportComponentFromFileProcessor _nextImportFromFileProcessor;
      private readonly ICheckImportDataForCompatibilityService _checkImportDataForCompatibilityService;
   }
}
