using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// The workspace showing one volume in a 3D layout. It is also the common contracts' 3D
    /// workspace (that the position guide toggle and the object browser look for); its layout and
    /// modus stand under their names here.
    /// </summary>
    public interface IImaging3DWorkspace : CommonImaging3D.IImaging3DWorkspace
    {
        /// <summary>
        /// The current layout; null until a volume was added.
        /// </summary>
        new IImaging3DLayout Layout { get; }

        /// <summary>
        /// The modus of the current layout.
        /// </summary>
        new Imaging3DLayoutModus Modus { get; }

        /// <summary>
        /// Switches to the layout of the modus.
        /// </summary>
        void ChangeModus(Imaging3DLayoutModus imaging3DLayoutModus);
    }
}
