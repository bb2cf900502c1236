using VelnoLin.Tools.Context;

namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// The layout contexts the media management views are placed in.
    /// </summary>
    public static class LayoutContexts
    {
        public static ContextCategory MediaSelection => ContextCategory.Model;

        public static ContextCategory SessionGallery => ContextCategory.Gallery3;
    }
}
