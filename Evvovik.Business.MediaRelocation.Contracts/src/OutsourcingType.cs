namespace Evvovik.Business.MediaRelocation.Contracts
{
    /// <summary>
    /// How a medium was moved out of the media storage: into a folder recorded in the outsourcing
    /// table of the media file database, or onto a numbered volume ("sdx…") whose path the
    /// configuration file names.
    /// </summary>
    public enum OutsourcingType
    {
        SifiledbOutsourcedtable,
        SirfidKonfigIni
    }
}
