using System.Runtime.CompilerServices;

// The tests page through findings in pages of the manager's size.
[assembly: InternalsVisibleTo("Business.Tests")]
