using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Jalmenex.STEditor.Tests")]
