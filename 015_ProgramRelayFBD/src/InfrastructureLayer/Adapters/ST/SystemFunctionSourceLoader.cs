/*
 * Yields each system function's name with its source text, read from resources embedded in this
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

internal sealed class SystemFunctionSourceLoader : ISystemFunctionSourceLoader
{
    public IEnumerable<StandardComponentData> LoadAll()
    {
        // Names keep their exact case, such as "SYS.isLeapYear", because each is appended to the
        // prefix to form the resource name "ProgramRelayFBD.StSystemFunctions.SYS.isLeapYear".
        // GetManifestResourceStream matches that name case-sensitively.
        var names = new[]
        {
            "SYS.compareDateTime",
            "SYS.isLeapYear",
            "SYS.MIN",
            "SYS.FMIN",
            "SYS.MAX",
            "SYS.FMAX",
            "SYS.Factorial",
            "SYS.NaturalLogarithm",
            "SYS.DecimalLogarithm",
            "SYS.Logarithm",
            "SYS.SIN",
            "SYS.COS",
            "SYS.TAN",
            "SYS.ATAN",
            "SYS.ASIN",
            "SYS.ACOS",
            "SYS.SQRT",
            "SYS.Exponent"
        };
        var asm = GetType().Assembly;
        foreach (var name in names)
        {
            const string prefix = "ProgramRelayFBD.StSystemFunctions.";
            // Nothing is opened until the caller enumerates. A missing resource throws only when
            // its name is reached, after earlier items were already yielded.
            var stream = asm.GetManifestResourceStream(prefix + name) ?? throw new InvalidOperationException();
            // Disposing the reader also closes the resource stream. This happens when the loop
            // moves to the next name or the caller stops enumerating.
            using var reader = new StreamReader(stream);
            yield return new StandardComponentData(
                name: name,
                source: reader.ReadToEnd());
        }
    }
}
