using System.Runtime.CompilerServices;

// The tests store and load the site data without the site model, whose logo is a WPF image.
[assembly: InternalsVisibleTo("Business.Tests")]
