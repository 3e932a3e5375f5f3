/*
 * Exports a function and its nested elements as a zip archive. The archive holds a "Template"
 * entry with program element JSON, a "MetaData" entry and a "MinRequiredVersion" text entry.
 * Unlike the block exporter, only the function serializer is consulted. Any identifier it cannot
 * handle makes the export throw InvalidOperationException.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using Jalmenex.ExternalInterfaces;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST
{
   internal class SerializeFunctionProcessor :
      IExportToFileProcessor<SerializeStProgramElementCommand>
   {
      public SerializeFunctionProcessor(IFunctionSerializer functionSerializer,
                                        IFunctionMetaDataSerializer functionMetaDataSerializer,
                                        IStProgramElementSerializer programElementSerializer)
      {
         _functionSerializer = functionSerializer;
         _functionMetaDataSerializer = functionMetaDataSerializer;
         _programElementSerializer = programElementSerializer;
      }

      public async Task<ExportToFileCommandResult> Handle(SerializeStProgramElementCommand command)
      {
         using var functionStream = new MemoryStream();

         // The root function identifier is passed first, followed by every nested element
         // identifier. A single unhandled identifier among them is enough to abort.
         if (_functionSerializer.SerializeOnly(
                new[] { command.StProgramElementUId }.Concat(command.NestedElements), _programElementSerializer)
             .UnhandledIdentifiers.Any())
         {
            throw new InvalidOperationException();
         }

         // Writes whatever store models the shared element serializer holds after SerializeOnly.
         await _programElementSerializer.SerializeToStream(functionStream);

         using var metaDataStream = new MemoryStream();

         await _functionMetaDataSerializer.SerializeMetaDataToStream(metaDataStream, command.StProgramElementUId, command.ExtensionProgramElementMetaData);

         using var versionStream = new MemoryStream();
         // The writer and streams are disposed when the method returns, after compression has read
         // them.
         using var versionWriter = new StreamWriter(versionStream);

         await versionWriter.WriteAsync(command.MinRequiredVersion);
         // Without the flush the version text could stay in the writer's buffer and the entry
         // would be empty.
         await versionWriter.FlushAsync();

         // Importers extract the "Template" entry by name, so renaming entries breaks import.
         var result = Zipper.Compress(new ZipEntryBuilder()
                                      .AddEntry("Template", functionStream)
                                      .AddEntry("MetaData", metaDataStream)
                                      .AddEntry("MinRequiredVersion", versionStream)
                                      .GetResult());

         return new ExportToFileCommandResult(result, command.FileName);
      }

      private readonly IFunctionSerializer _functionSerializer;
      private readonly IFunctionMetaDataSerializer _functionMetaDataSerializer;
      private readonly IStProgramElementSerializer _programElementSerializer;
   }
}
