using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ProgramRelayFBD.Tests")]
