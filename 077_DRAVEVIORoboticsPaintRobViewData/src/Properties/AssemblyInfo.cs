using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Database.Tests")]
