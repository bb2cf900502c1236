namespace VelnoLin.Fundamentals.Security.Common.Permissions
{
    /// <summary>
    /// Determines how a set of provided permissions are treated when asserted.
    /// </summary>
    public enum OwsPermissionGrantMode
    {
        /// <summary>
        /// Require a given principal has all permissions when asserting
        /// </summary>
        All,

        /// <summary>
        /// Required a given principal has at least one permissions when asserting
        /// </summary>
        Any
    }
}
