/*
 * Reports a restore: the packages that failed, each paired with its exception, and a success flag
 * fixed at construction as "no failures".
 */
namespace ContentUpdater
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RestoreResult
    {
        internal RestoreResult(IEnumerable<FailedPackageResult> failedPackages)
        {
            FailedPackages = failedPackages ?? throw new ArgumentNullException(nameof(failedPackages));
            // Computed once, so it enumerates failedPackages here; later changes to a mutable
            // source do not update it.
            IsSuccess = !FailedPackages.Any();
        }

        public bool IsSuccess { get; }
        public IEnumerable<FailedPackageResult> FailedPackages { get; }
    }

    public class FailedPackageResult
    {
        internal FailedPackageResult(string id, Exception failReason)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            FailReason = failReason ?? throw new ArgumentNullException(nameof(failReason));
        }

        public string Id { get; }
        public Exception FailReason { get; }
    }
}
