/*
 * Gathers MediaInfo volumes from the given paths, with a flag for checking extensions. Paths it
 * did not use are handed back through the out array.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.MediaImExport.FileImport;

public interface IThirdPartyImporter
{
    IReadOnlyCollection<MediaInfo> GatherThirdPartyVolumes(
        string[] paths,
        bool checkExtension,
        out string[] unusedPaths
    );
}
