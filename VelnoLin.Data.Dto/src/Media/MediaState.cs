namespace VelnoLin.Data.Dto.Media
{
    /// <summary>
    /// The storage state of a medium.
    /// </summary>
    public enum MediaState
    {
        Active = 0,

        Archived = 1,

        /// <summary>The medium is stored but could not be synchronized with its outsourced copy.</summary>
        CanNotSynchronize = 2,

        Ready = 3,

        /// <summary>Active, and all of its parts are stored.</summary>
        ActiveAndComplete = 4
    }
}
