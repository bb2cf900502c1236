using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Endo layout: the three orthogonal planes as Sidexis slices.
    /// It is also the common contracts' layout of the same name, whose members it takes.
    /// </summary>
    public interface IEndoLayout : IImaging3DLayout, CommonImaging3D.IEndoLayout
    {
    }
}
