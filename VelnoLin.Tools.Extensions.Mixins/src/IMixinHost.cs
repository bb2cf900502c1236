namespace VelnoLin.Tools.Extensions.Mixins
{
    /// <summary>
    /// An object that others can attach extra data to (one value per type) through its
    /// <see cref="MixinContainer"/>.
    /// </summary>
    public interface IMixinHost
    {
        MixinContainer MixinContainer { get; }
    }
}
