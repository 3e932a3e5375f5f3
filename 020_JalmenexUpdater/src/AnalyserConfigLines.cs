using System;
using System.Collections.Generic;

namespace Jalmenex.Updater {
    internal sealed class AnalyserConfigLines {
        private AnalyserConfigLines() {
        }

        internal static void Analysis(IEnumerable<String> lines, IList<Parameter> parameters) {
            Parameter p;
            String[] args, arg;
            String typeArg;
            foreach (var line in lines) {
                p = null;
                args = line.Split(';');
                foreach (var arg0 in args) {
                    arg = arg0.Trim().Split(new[] { ':' }, 2);
                    if (arg.Length < 1)
                        throw new InvalidOperationException("Один аргумент обязателен.");
                    typeArg = arg.Length > 1 ? arg[1].Trim() : String.Empty;
                    switch (arg[0].ToLower()) {
                        case "file":
                            if (arg.Length < 2 || String.IsNullOrEmpty(arg[1]))
                                throw new UpdaterException(Properties.Resources.String7); ;
                            p = new Parameter(typeArg);
                            break;
                        case "version":
                            if (p == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            p.Version = typeArg;
                            break;
                        case "filecomparison":
                            if (p == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            p.FileComparison = typeArg;
                            break;
                        case "commandarguments":
                            if (p == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            if ((p.Flags & Flags.PostExecutable) == 0)
                                throw new UpdaterException(Properties.Resources.String10);
                            p.CommandArguments = typeArg;
                            break;
                        case "sourcefilename":
                            if (p == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            p.SourceFileName = typeArg;
                            break;
                        case "disabled":
                            if (p == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            p.CheckDisabled = Convert.ToBoolean(typeArg);
                            break;
                    }
                }
                if (p != null)
                    parameters.Add(p);
            }
        }
    }
}
