using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ProgramRelayFBD.Tests")]
// The program's version, which its files and imports name as their least: macros with arrays ask
// 3.0, and the network reading blocks are written as from 3.3.165.0 on (OldElementNetReadingDiscoveredEvent).
[assembly: AssemblyVersion("3.3.165.0")]
