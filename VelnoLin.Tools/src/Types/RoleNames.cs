namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// The roles a user can have. The names are stored as the role names of the user data, so
    /// they must not be renamed.
    /// </summary>
    public enum RoleNames
    {
        Admin,
        Doctor,
        Nurse,
        RadiologyTech,
        User,
        DataReader,
        DataWriter,
        CustomRole,
        GuestRole,
        AccessAllStations
    }
}
