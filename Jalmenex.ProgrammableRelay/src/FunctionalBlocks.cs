using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The function blocks that the relay itself holds, with their variables in the order of the
    /// relay's memory.
    /// </summary>
    public static class FunctionalBlocks
    {
        private static readonly Dictionary<FB, FunctionalBlockTemplate> _blocks = new Dictionary<FB, FunctionalBlockTemplate>
        {
            [FB.PidReg] = new FunctionalBlockTemplate(FB.PidReg, "PIDREG", CreatePidRegVariables())
        };

        /// <summary>
        /// A block that the relay does not hold throws <see cref="KeyNotFoundException"/>.
        /// </summary>
        public static FunctionalBlockTemplate GetBlock(FB type) => _blocks[type];

        /// <summary>
        /// Settings 0-9 and 13-20 and 32, the outputs 2, 10-12 and 21-22; 23-31 are the regulator's
        /// own cells.
        /// </summary>
        private static IEnumerable<VariableTemplate> CreatePidRegVariables()
        {
            var variables = new List<VariableTemplate>
            {
                Bool("MODE"), Bool("OUTTYPE"), Real("OUT"), Real("KP"), Real("TI"), Real("TD"), Real("POWER_DEF"),
                Real("PMAX"), Real("PMIN"), Real("XN"), Bool("NEG"), Bool("POS"), Real("CUR"), Bool("OETYPE"),
                Real("TSM"), Real("TIMP"), Real("YLUFT"), Real("POROGSP"), Bool("MANUAL"), Bool("CMD_MORE"),
                Bool("CMD_LESS"), Bool("MORE"), Bool("LESS")
            };
            variables.AddRange(Enumerable.Range(0, 9).Select(index => Real("S" + index)));
            variables.Add(Real("PV0"));
            return variables;
        }

        private static VariableTemplate Bool(string name) => new VariableTemplate(name, VariableType.BOOL, StorageType.Undefined, false);

        private static VariableTemplate Real(string name) => new VariableTemplate(name, VariableType.REAL, StorageType.Undefined, 0f);
    }
}
