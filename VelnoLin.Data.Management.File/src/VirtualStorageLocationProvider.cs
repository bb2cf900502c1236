using System;
using System.Globalization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// Where the files of a record lie on the media share (the chunk storage of <see cref="FileChunkRepository"/>).
    /// A medium's files are named after its Guid in its patient's folder ("P_12\&lt;guid&gt;"); callers append the
    /// extension of each file (data, preview, snapshot). Other stored records get a folder named after their type
    /// and their key as name ("MediaBaseDescriptor\4").
    /// </summary>
    public class VirtualStorageLocationProvider : IVirtualStorageLocationProvider
    {
        private const char Separator = '\\';
        private const string DtoSuffix = "Dto";

        public string GetMediaVirtualStorageLocation(DtoBase dto)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            if (dto is MediaBaseDto medium)
                return GetMediumLocation(medium);

            // A bare record names no kind of data, so there is no place for it.
            if (dto.GetType() == typeof(DtoBase))
                throw new NotSupportedException("The record's type is needed to tell where its data are stored.");

            if (dto.Key <= 0)
                throw new ArgumentException($"The {dto.GetType().Name} has not been stored yet; its data have no place.", nameof(dto));

            var typeName = dto.GetType().Name;
            if (typeName.EndsWith(DtoSuffix, StringComparison.Ordinal) && typeName.Length > DtoSuffix.Length)
                typeName = typeName.Substring(0, typeName.Length - DtoSuffix.Length);

            return typeName + Separator + dto.Key.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetMediumLocation(MediaBaseDto medium)
        {
            if (medium.Guid == Guid.Empty)
                throw new ArgumentException("The medium has no Guid; its data have no place.", nameof(medium));

            var name = medium.Guid.ToString("D");
            // A medium without patient is placed by its name only; the media model puts it under the storage
            // path confirmed for it.
            if (!medium.PatientKey.HasValue)
                return name;

            return PatientPathExtensions.PatientFolderPrefix + medium.PatientKey.Value.ToString(CultureInfo.InvariantCulture) + Separator + name;
        }
    }
}
