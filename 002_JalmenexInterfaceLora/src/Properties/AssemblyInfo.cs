using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Jalmenex.InterfaceLora.Tests")]
