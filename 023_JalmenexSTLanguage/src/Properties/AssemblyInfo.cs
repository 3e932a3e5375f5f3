using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Jalmenex.STLanguage.Tests")]
