using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Management.Contracts
{
    /// <summary>
    /// Tells where in the chunk storage the data of a record is or is to be stored.
    /// </summary>
    public interface IVirtualStorageLocationProvider
    {
        /// <summary>
        /// The virtual path (relative to the chunk storage) for the record.
        /// </summary>
        string GetMediaVirtualStorageLocation(DtoBase dto);
    }
}
