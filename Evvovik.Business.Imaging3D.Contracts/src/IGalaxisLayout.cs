using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Galaxis layout: panorama with its inspector and the transversal (TSA) and lateral (LSA)
    /// slice stacks along the panorama curve.
    /// It is also the common contracts' layout of the same name, whose members it takes.
    /// </summary>
    public interface IGalaxisLayout : IImaging3DLayout, CommonImaging3D.IGalaxisLayout
    {
    }
}
