using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MainProgram.Tests")]
