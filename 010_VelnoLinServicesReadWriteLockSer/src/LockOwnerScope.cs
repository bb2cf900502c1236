namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// Whose held locks a query returns, seen from the requesting participant.
    /// </summary>
    public enum LockOwnerScope
    {
        /// <summary>Locks of every owner.</summary>
        All,

        /// <summary>Locks of the requester only.</summary>
        Own,

        /// <summary>Locks of every owner but the requester.</summary>
        Others,

        /// <summary>Locks of the other owners on the given patient (the requester's own are known to it).</summary>
        Patient,

        /// <summary>Name of <see cref="Others"/> used by some callers (locks held by other application instances).</summary>
        Instance = Others,

        /// <summary>Name of <see cref="Others"/> used by some callers (locks held from other machines).</summary>
        Machine = Others,

        /// <summary>Name of <see cref="Others"/> used by some callers (locks held by other user sessions).</summary>
        UserSession = Others,

        /// <summary>Name of <see cref="Others"/> used by some callers (locks held by any other owner).</summary>
        AnyOther = Others,

        /// <summary>Name of <see cref="Others"/> used by some callers (locks held by other owners only).</summary>
        OthersOnly = Others
    }
}
