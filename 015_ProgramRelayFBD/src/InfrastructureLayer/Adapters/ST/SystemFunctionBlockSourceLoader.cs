/*
 * Yields each system function block's name with its source text, read from resources embedded in
 * this assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST;

internal sealed class SystemFunctionBlockSourceLoader : ISystemFunctionBlockSourceLoader
{
    public IEnumerable<StandardComponentData> LoadAll()
    {
        // Each name is also the resource suffix, so "SYS.RS" is read from
        // "ProgramRelayFBD.StSystemBlocks.SYS.RS". Adding a block needs both an entry here and an
        // embedded resource with that full name.
        var names = new[]
        {
            "SYS.RS",
            "SYS.SR",
            "SYS.RTRIG",
            "SYS.FTRIG",
            "SYS.DTRIG",
            "SYS.CTU",
            "SYS.CT",
            "SYS.CTN",
            "SYS.TP",
            "SYS.TON",
            "SYS.TOF",
            "SYS.BLINK",
            "SYS.CLOCK",
            "SYS.CLOCKWEEK",
            "SYS.INTEGRAL",
            "SYS.DERIVATIVE"
        };
        var asm = GetType().Assembly;
        foreach (var name in names)
        {
            const string prefix = "ProgramRelayFBD.StSystemBlocks.";
            // The iterator is lazy. A missing resource throws InvalidOperationException only when
            // its name is reached, after earlier items were already yielded.
            var stream = asm.GetManifestResourceStream(prefix + name) ?? throw new InvalidOperationException();
            using var reader = new StreamReader(stream);
            yield return new StandardComponentData(
                name: name,
                source: reader.ReadToEnd());
        }
    }
}
