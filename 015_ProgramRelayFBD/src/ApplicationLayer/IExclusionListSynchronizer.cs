/*
 * Asynchronously synchronizes information messages with an exclusion list of ids, using a named
 * file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer {
    public interface IExclusionListSynchronizer {
        Task Synchronize(IEnumerable<InformationMessageItem> informationMessageItems, IEnumerable<Guid> exclusions, string fileName);
    }
}
