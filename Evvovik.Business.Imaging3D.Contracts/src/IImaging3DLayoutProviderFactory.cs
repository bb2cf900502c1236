namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Gives a new layout provider for a layout modus.
    /// </summary>
    public interface IImaging3DLayoutProviderFactory
    {
        IImaging3DLayoutProvider<IImaging3DLayout> Create(Imaging3DLayoutModus imaging3DLayoutModus);
    }
}
