/*
 * Exports a function block and its nested elements as a zip archive with three entries. "Template"
 * holds the program element JSON, "MetaData" holds the block metadata, and "MinRequiredVersion"
 * holds the version text. Identifiers are first offered to the function block serializer. Any it
 * leaves unhandled go to the function serializer, and anything still unhandled aborts the export.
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
   internal class SerializeFunctionBlockProcessor :
      IExportToFileProcessor<SerializeStProgramElementCommand>
   {
      public SerializeFunctionBlockProcessor(IFunctionBlockSerializer functionBlockSerializer,
                                             IFunctionBlockMetaDataSerializer fbMetaDataSerializer,
                                             IStProgramElementSerializer programElementSerializer,
                                             IFunctionSerializer functionSerializer)
      {
         _functionBlockSerializer = functionBlockSerializer;
         _fbMetaDataSerializer = fbMetaDataSerializer;
         _programElementSerializer = programElementSerializer;
         _functionSerializer = functionSerializer;
      }

      public async Task<ExportToFileCommandResult> Handle(SerializeStProgramElementCommand command)
      {
         using var functionBlockStream = new MemoryStream();

         // The root identifier comes first, followed by the nested ones. For example, a root block
         // with two nested functions: the block serializer takes the root, and the two function
         // identifiers come back unhandled for the next step.
         var identifiersResult = _functionBlockSerializer.SerializeOnly(
            new[] { command.StProgramElementUId }.Concat(command.NestedElements), _programElementSerializer);

         if (identifiersResult.UnhandledIdentifiers.Any())
         {
            // The result is reassigned, so only identifiers that neither serializer handled
            // trigger the exception.
            identifiersResult = _functionSerializer.SerializeOnly(identifiersResult.UnhandledIdentifiers, _programElementSerializer);
            if (identifiersResult.UnhandledIdentifiers.Any())
               throw new InvalidOperationException();
         }

         await _programElementSerializer.SerializeToStream(functionBlockStream);

         using var metaDataStream = new MemoryStream();

         await _fbMetaDataSerializer.SerializeToStream(metaDataStream, command.StProgramElementUId, command.ExtensionProgramElementMetaData);

         // Each stream is disposed when the method returns, after Compress has consumed it.
         using var versionStream = new MemoryStream();
         using var versionWriter = new StreamWriter(versionStream);

         await versionWriter.WriteAsync(command.MinRequiredVersion);
         // Flushing pushes the buffered text into versionStream, written with StreamWriter's
         // default UTF-8 encoding. Without it the entry could be empty.
         await versionWriter.FlushAsync();

         // These entry names must match the ones importers look up. The file importers decompress
         // "Template".
         var result = Zipper.Compress(new ZipEntryBuilder()
                                      .AddEntry("Template", functionBlockStream)
                                      .AddEntry("MetaData", metaDataStream)
                                      .AddEntry("MinRequiredVersion", versionStream)
                                      .GetResult());

         return new ExportToFileCommandResult(result, command.FileName);
      }

      private readonly IFunctionBlockSerializer _functionBlockSerializer;
      private readonly IFunctionBlockMetaDataSerializer _fbMetaDataSerializer;
      private readonly IStProgramElementSerializer _programElementSerializer;
      private readonly IFunctionSerializer _functionSerializer;
   }
}
