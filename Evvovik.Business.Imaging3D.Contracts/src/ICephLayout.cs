using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Cephalometric layout: a ceph projection and a slice at right angles to it, each with its
    /// orientation.
    /// It is also the common contracts' layout of the same name, whose members it takes.
    /// </summary>
    public interface ICephLayout : IImaging3DLayout, CommonImaging3D.ICephLayout
    {
    }
}
