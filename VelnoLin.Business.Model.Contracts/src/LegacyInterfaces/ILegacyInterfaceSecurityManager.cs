namespace VelnoLin.Business.Model.Contracts.LegacyInterfaces
{
    /// <summary>
    /// Tells whether an interface to another program is switched on for this installation.
    /// </summary>
    public interface ILegacyInterfaceSecurityManager
    {
        bool IsEnabled(LegacyInterfaces legacyInterface);
    }
}
