using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST
{
   internal sealed class StProgramElementSerializer :
      IStProgramElementSerializer
   {
      /// <summary>
      /// Appends without removing duplicates. The list grows across calls until
      /// DeserializeFromStream replaces it.
      /// </summary>
      public void Add(IEnumerable<BaseProgramElementStoreModel> storeModels)
      {
         _storeModels.AddRange(storeModels);
      }

      /// <summary>
      /// OfType is lazy and captures the list object current at call time. A result taken before
      /// DeserializeFromStream keeps enumerating the old list.
      /// </summary>
      public IEnumerable<T> Get<T>() where T : BaseProgramElementStoreModel
      {
         return _storeModels.OfType<T>();
      }

      public Task SerializeToStream(Stream stream)
      {
         return JsonSerializer.SerializeAsync(stream, _storeModels, _options);
      }

      public async Task DeserializeFromStream(Stream stream)
      {
         // Rewinding lets a freshly written MemoryStream, positioned at its end, be read from the
         // start. A non-seekable stream is read from its current position.
         if (stream.CanSeek)
            stream.Seek(0, SeekOrigin.Begin);

         var storeModels = await JsonSerializer.DeserializeAsync<BaseProgramElementStoreModel[]>(stream, _options);

         // A JSON literal "null" makes storeModels null, and this line then throws
         // NullReferenceException.
         _storeModels = storeModels!.ToList();
      }

      /// <summary>
      /// Replaced as a whole on deserialization, not cleared in place.
      /// </summary>
      private List<BaseProgramElementStoreModel> _storeModels = new();
      /// <summary>
      /// The same options serve both serialization and deserialization, so both directions go
      /// through the same converters.
      /// </summary>
      private readonly JsonSerializerOptions _options = new()
                                                        {
                                                           WriteIndented = true,
                                                           Converters =
                                                           {
                                                              new Adapters.Serialization.JsonConverters.ImageConverter(),
                                                              new ImportingStProgramElementConverter(new AesCoder()),
                                                           },
                                                           Encoder = JavaScriptEncoder.Create(new TextEncoderSettings(UnicodeRanges.All)),
                                                        };
   }
}
