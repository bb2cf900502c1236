using System.Runtime.CompilerServices;

// The first API version's implementation (064) is made of this version's classes.
[assembly: InternalsVisibleTo("Evvovik.Api.Common.V1.Internal")]
