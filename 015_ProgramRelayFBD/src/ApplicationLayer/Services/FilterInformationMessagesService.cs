/*
 * Removes from a set of information messages every item whose Uid is listed in an exclusion file
 * that holds one GUID per line. If the file does not exist, the input is returned as it is and the
 * synchronizer is not called. Otherwise the file is read through the injected reader, and both the
 * messages and the exclusions are turned into arrays. The synchronizer gets those arrays and the
 * file name before filtering, and the filter then runs over the same arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    /// <summary>
    ///     Фильтрация информационных сообщений.
    /// </summary>
    public class FilterInformationMessagesService
    {
        private readonly ProgramRelayFBD.ApplicationLayer.ContainersVer2.IReadFromFileService _readFromFileService;
        private readonly IExclusionListSynchronizer _exclusionListSynchronizer;
        private readonly ICheckFileExistenceService _checkFileExistenceService;
        private readonly string _fileName;

        public FilterInformationMessagesService(ProgramRelayFBD.ApplicationLayer.ContainersVer2.IReadFromFileService readFromFileService, IExclusionListSynchronizer exclusionListSynchronizer, ICheckFileExistenceService checkFileExistenceService, string fileName)
        {
            _readFromFileService = readFromFileService ?? throw new ArgumentNullException(nameof(readFromFileService));
            _exclusionListSynchronizer = exclusionListSynchronizer ?? throw new ArgumentNullException(nameof(exclusionListSynchronizer));
            _checkFileExistenceService = checkFileExistenceService ?? throw new ArgumentNullException(nameof(checkFileExistenceService));
            _fileName = fileName;
        }

        internal async Task<IEnumerable<InformationMessageItem>> Filter(IEnumerable<InformationMessageItem> informationMessageItems)
        {
            if (!_checkFileExistenceService.IsFileExists(_fileName))
            {
                return informationMessageItems;
            }

            var exclusions = await _readFromFileService.ReadAsync(_fileName, async stream =>
            {
                using (var reader = new StreamReader(stream))
                {
                    // Lines are split on Environment.NewLine with empty entries dropped, so blank
                    // lines are skipped. Any other line that is not a GUID makes Guid.Parse throw,
                    // and the lazy Select only does this later, when the exclusions are turned
                    // into an array.
                    return (await reader.ReadToEndAsync()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse);
                }
            });

            // Both sequences are turned into arrays once, so the input is enumerated a single time
            // and the synchronizer and the final filter see the same items.
            var messages = informationMessageItems.ToArray();
            var exclusionArray = exclusions.ToArray();
            await _exclusionListSynchronizer.Synchronize(messages, exclusionArray, _fileName);

            // The result is a lazy query, and Contains scans the array for each message.
            return messages.Where(item => !exclusionArray.Contains(item.Uid));
        }
    }
}
