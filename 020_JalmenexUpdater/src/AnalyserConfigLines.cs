/*
 * Parses update configuration lines into Parameter objects and appends them to the caller's list.
 * Each line is split on semicolons into key:value pairs. A file key starts a new Parameter, and
 * later keys on the same line set its properties. Keys match case-insensitively, unknown keys are
 * ignored, and a line that never names a file adds nothing.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.Updater {
    internal sealed class AnalyserConfigLines {
        private AnalyserConfigLines() {
        }

        internal static void Analysis(IEnumerable<String> lines, IList<Parameter> parameters) {
            Parameter parameter;
            String[] args, arg;
            String typeArg;
            foreach (var line in lines) {
                parameter = null;
                // Each line stands alone, because parameter resets to null, so a property key that
                // comes before file on a line throws. Example: "File: a.dll; Version: 1.2" gives
                // the pairs "File: a.dll" and " Version: 1.2".
                args = line.Split(';');
                foreach (var arg0 in args) {
                    // Splitting into at most two pieces keeps any further colons inside the value,
                    // so a value such as a Windows path stays whole.
                    arg = arg0.Trim().Split(new[] { ':' }, 2);
                    if (arg.Length < 1)
                        throw new InvalidOperationException("Один аргумент обязателен.");
                    typeArg = arg.Length > 1 ? arg[1].Trim() : String.Empty;
                    switch (arg[0].ToLower()) {
                        case "file":
                            if (arg.Length < 2 || String.IsNullOrEmpty(arg[1]))
                                throw new UpdaterException(Properties.Resources.String7); ;
                            // A second file key on the same line replaces the earlier Parameter,
                            // which is then never added.
                            parameter = new Parameter(typeArg);
                            break;
                        case "version":
                            if (parameter == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            parameter.Version = typeArg;
                            break;
                        case "filecomparison":
                            if (parameter == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            parameter.FileComparison = typeArg;
                            break;
                        case "commandarguments":
                            if (parameter == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            // The Parameter built by the file key must already carry
                            // PostExecutable, otherwise command arguments are rejected.
                            if ((parameter.Flags & Flags.PostExecutable) == 0)
                                throw new UpdaterException(Properties.Resources.String10);
                            parameter.CommandArguments = typeArg;
                            break;
                        case "sourcefilename":
                            if (parameter == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            parameter.SourceFileName = typeArg;
                            break;
                        case "disabled":
                            if (parameter == null)
                                throw new UpdaterException(Properties.Resources.String9);
                            // Convert.ToBoolean accepts true or false in any case; other text,
                            // including the empty value left when there is no colon, throws
                            // FormatException.
                            parameter.CheckDisabled = Convert.ToBoolean(typeArg);
                            break;
                    }
                }
                if (parameter != null)
                    parameters.Add(parameter);
            }
        }
    }
}
