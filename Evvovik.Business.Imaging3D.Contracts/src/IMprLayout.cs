using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Multiplanar layout: coronal and sagittal slices beside the axial slice.
    /// It is also the common contracts' layout of the same name, whose members it takes.
    /// </summary>
    public interface IMprLayout : IImaging3DLayout, CommonImaging3D.IMprLayout
    {
    }
}
