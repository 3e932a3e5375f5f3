using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Vizualization.Tests")]
