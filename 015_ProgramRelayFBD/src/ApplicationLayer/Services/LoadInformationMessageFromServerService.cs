/*
 * Fetches Banners.cfg from the Banners folder under a base address, reads it as a JSON list of
 * InformationMessageItemDto and keeps only items whose Uid is unique. An empty base address
 * returns nothing and sends no request. JSON errors, and aggregates made only of web or HTTP
 * errors, are logged and give an empty result; any other exception propagates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    /// <summary>
    ///     Сервис по загрузке информационных сообщений с сервера. 
    /// </summary>
    public class LoadInformationMessageFromServerService
    {
        private const string FolderName = "Banners";
        private const string FileName = "Banners.cfg";
        private readonly IReadFileFromServerService _readFileFromServerService;
        private readonly ILogger _logger;

        public LoadInformationMessageFromServerService(IReadFileFromServerService readFileFromServerService, ILogger logger)
        {
            _readFileFromServerService = readFileFromServerService ?? throw new ArgumentNullException(nameof(readFileFromServerService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<IEnumerable<InformationMessageItemDto>> Load(string baseAddress)
        {
            // Only the exact empty string takes this path; whitespace or null addresses go on to
            // the request.
            if (baseAddress == string.Empty)
            {
                return Enumerable.Empty<InformationMessageItemDto>();
            }

            try
            {
                var loadedItems = await _readFileFromServerService.Read(FileName, Path.Combine(baseAddress, FolderName), async stream =>
                                                    {
                                                        var messageItems = await JsonSerializer.DeserializeAsync<IEnumerable<InformationMessageItemDto>>(stream);
                                                        // The items are turned into an array inside the
                                                        // callback, while the stream is still being read. A
                                                        // JSON literal null gives a null sequence here, and
                                                        // ToArray then throws an exception that is not a
                                                        // JsonException.
                                                        return messageItems.ToArray();
                                                    });

                // Every copy of a repeated Uid is removed, not just the extras. Example: Uids
                // A,B,A,C give groups A(2), B(1), C(1), so only B and C remain, in their original
                // order.
                var informationMessageItemDto = loadedItems
                                                .GroupBy(item => item.Uid)
                                                .Where(group => group.Count() == 1)
                                                .SelectMany(g => g)
                                                .ToArray();

                // The result is an ordered subset of the same instances, so the sequences differ
                // exactly when at least one duplicate was dropped.
                if (!informationMessageItemDto.SequenceEqual(loadedItems))
                {
                    await _logger.Log(new InvalidOperationException(), Resources.InformationMessageUidIntersectionException);
                }

                return informationMessageItemDto;
            }
            catch (Exception exception)
            {
                switch (exception)
                {
                    case JsonException exc:
                        await _logger.Log(exc, Resources.DeserializeInformationMessageException);
                        break;
                    case AggregateException exc:
                        // Handle throws a new AggregateException holding any inner exceptions that
                        // are not WebException or HttpRequestException. So the log and empty
                        // result below are reached only when every inner exception is of those two
                        // kinds.
                        exc.Flatten().Handle(item => item is WebException || item is HttpRequestException);
                        await _logger.Log(exc, Resources.ConnectServerException);
                        break;
                    default:
                        throw;
                }
                
                // Reached only after one of the two logged cases.
                return Enumerable.Empty<InformationMessageItemDto>();
            }
        }
    }
}
