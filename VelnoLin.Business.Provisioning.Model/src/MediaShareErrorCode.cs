namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Why a <see cref="MediaShare"/> is invalid; the error codes of component <see cref="MediaShare.ComponentCode"/>.
    /// </summary>
    public enum MediaShareErrorCode
    {
        None = 0,
        InternalError = 1,
        CannotResolveLocalPathFromUncPath = 2,
        RemoteServerNameIsInvalid = 3,
        RemoteServerNotSpecified = 4,
        ShareNameNotSpecified = 5,
        UncShareNameNotSpecified = 6,
        LocalPathIsRelative = 7,
        NotSpecified = 8
    }
}
