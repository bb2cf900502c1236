using System.Runtime.CompilerServices;

// The tests give the categorized configuration its folder and station.
[assembly: InternalsVisibleTo("Business.Tests")]
[assembly: InternalsVisibleTo("Framework.Tests")]
[assembly: InternalsVisibleTo("Data.Tests")]
