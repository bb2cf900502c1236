using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Business.Tests")]
