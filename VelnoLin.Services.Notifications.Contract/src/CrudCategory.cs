namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// The categories every notification of the CRUD context is sent with.
    /// </summary>
    public enum CrudCategory
    {
        Created,
        Updated,
        Deleted,
    }
}
