/*
 * Numbers every function and function block declared at the root of the given compilation units
 * and records which networks call which. Networks are numbered from 1 in statement order and keyed
 * by lower-cased name. The calling map starts empty, grows through StoreNetworkToCall and is read
 * back by LoadByParent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Compilation;
using StParser;
using StParser.Statements;

namespace Jalmenex.STLanguage.Infrastructure.Adapters
{
    public sealed class ProgramNetworkRepository : IProgramNetworkRepository
    {
        private readonly Dictionary<string, ProgramNetwork> _programNetworks;
        private readonly Dictionary<ProgramNetwork, HashSet<ProgramNetwork>>
            _callingNetworks = new Dictionary<ProgramNetwork, HashSet<ProgramNetwork>>();

        internal ProgramNetworkRepository(IEnumerable<ICompilationUnit> units)
        {
            // Other statements are dropped before numbering, so the numbers have no gaps. For
            // example, roots [function A, other statement, function block B] give a→1 and b→2. Two
            // declarations whose names match when case is ignored give the same key, and
            // ToDictionary throws.
            _programNetworks = units.SelectMany(item => item.AST.RootNodes)
                .Select(n => n.InnerNode)
                .OfType<IStatement>()
                .Select(kl)
                .Where(item => item != null)
                .Select((name, i) => (new ProgramNetwork(i + 1), name))
                .ToDictionary(item => item.Item2, item => item.Item1);
        }

        public ProgramNetwork? GetByStatementName(string name)
        {
            // The name is lower-cased to match the keys, so the lookup ignores case. An unknown
            // name gives null.
            return _programNetworks.TryGetValue(name.ToLowerInvariant(), out var value)
                ? value
                : null;
        }

        public void StoreNetworkToCall(ProgramNetwork networkToCall, ProgramNetwork parent)
        {
            // Only a parent with a negative number is rejected. Adding the same callee twice under
            // one parent leaves a single entry, because the callees are kept in a set.
            if(parent.Number < 0) throw new ArgumentException(nameof(parent));

            if (_callingNetworks.TryGetValue(parent, out var calledNetworks))
            {
                calledNetworks.Add(networkToCall);
                return;
            }
            
            _callingNetworks[parent] = new HashSet<ProgramNetwork> {networkToCall};
        }

        public IEnumerable<ProgramNetwork> LoadByParent(ProgramNetwork programNetwork)
        {
            return _callingNetworks.TryGetValue(programNetwork, out var called)
                ? called
                : Enumerable.Empty<ProgramNetwork>();
        }

        /// <summary>
        /// Gives the lower-cased name for function and function block statements and null for any
        /// other statement, which the constructor then filters out.
        /// </summary>
        internal static string kl(IStatement statement)
        {
            return statement is FunctionStatement fun
                ? fun.Name.ToLowerInvariant()
                : statement is FunctionBlockStatement fb
                    ? fb.Name.ToLowerInvariant()
                    : null;
        }
    }
}
