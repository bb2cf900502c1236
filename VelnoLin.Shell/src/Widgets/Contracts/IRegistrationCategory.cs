namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// A toolbar (or another place) widgets are registered for.
    /// </summary>
    public interface IRegistrationCategory
    {
        string Name { get; }
    }
}
