/*
 * Prunes a stored exclusion list to ids that still match a current information message and keeps
 * the file in step with it. The file is rewritten only when some ids were dropped, and is
 * otherwise left untouched.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    public class ExclusionListSynchronizer : IExclusionListSynchronizer
    {
        private readonly IWriteToFileService _writeToFileService;
        private readonly IDeleteFileService _deleteFileService;

        public ExclusionListSynchronizer(IWriteToFileService writeToFileService, IDeleteFileService deleteFileService)
        {
            _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
            _deleteFileService = deleteFileService ?? throw new ArgumentNullException(nameof(deleteFileService));
        }

        public async Task Synchronize(IEnumerable<InformationMessageItem> informationMessageItems, IEnumerable<Guid> exclusions, string fileName)
        {
            // Only the empty string is rejected here; a null file name passes this check.
            if (fileName == string.Empty)
            {
                throw new InvalidOperationException();
            }

            var incomingExclusions = exclusions.ToArray();
            // Survivors keep their incoming order and any duplicates, and the message ids are
            // selected again for each exclusion checked.
            var updatedExclusions = incomingExclusions
                .Where(item => informationMessageItems.Select(message => message.Uid).Contains(item)).ToArray();

            // With no exclusions left the file is deleted and nothing is written back.
            if (!updatedExclusions.Any())
            {
                _deleteFileService.Delete(fileName);
                return;
            }

            // Example: incoming {A, B, C} with messages only for A and C leaves {A, C}, which
            // differs, so {A, C} is written as id strings.
            if (!incomingExclusions.SequenceEqual(updatedExclusions))
            {
                await _writeToFileService.WriteAsync(updatedExclusions.Select(item => item.ToString()), fileName);
            }
        }
    }
}
