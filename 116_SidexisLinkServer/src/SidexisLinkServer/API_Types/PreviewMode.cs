/*
 * Holds the names of the two preview modes as string constants.
 */
namespace SidexisLinkServer.API_Types {
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class PreviewMode {
        public const string IncludeAll = "IncludeAll";
        public const string FilterPreviews = "FilterPreviews";
    }
}
