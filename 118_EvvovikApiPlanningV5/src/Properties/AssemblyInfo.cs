using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Business.Tests")]
[assembly: InternalsVisibleTo("Evvovik.Api.Planning.V4")]
