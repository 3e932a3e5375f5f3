/*
 * Checks versions against a pattern string and picks the highest version that matches.
 */
using System;
using System.Collections.Generic;

namespace ContentUpdater
{
    interface IVersionChecker
    {
        Version SelectMaxValidVersion(string pattern, IEnumerable<Version> versions);
        bool IsValidVersionByPattern(string pattern, Version version);
    }
}
