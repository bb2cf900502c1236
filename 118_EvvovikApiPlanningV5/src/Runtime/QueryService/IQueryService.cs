using System;
using System.Collections.Generic;
using Evvovik.Api.Planning.V5.MediaModelTypes;

namespace Evvovik.Api.Planning.V5.Runtime.QueryService
{
    /// <summary>
    /// Read access of an extension to the open workspaces, the current patient and the patient's media.
    /// </summary>
    public interface IQueryService
    {
        /// <summary>
        /// The workspaces open in the current media session; empty when there is none.
        /// </summary>
        IEnumerable<OpenWorkspaceInfo> GetOpenWorkspaces();

        /// <summary>
        /// The registered patient, or null when no patient is registered.
        /// </summary>
        PatientInfo TryGetCurrentPatient();

        /// <summary>
        /// The extension medium of payload type <typeparamref name="TMedia"/> with that id; throws when there is none.
        /// </summary>
        ExtensionMediaInfo GetExtensionMedia<TMedia>(Guid mediaGuid);

        /// <summary>
        /// The extension medium of payload type <typeparamref name="TMedia"/> with that id, or null.
        /// </summary>
        ExtensionMediaInfo TryGetExtensionMedia<TMedia>(Guid mediaGuid);

        /// <summary>
        /// The extension media of payload type <typeparamref name="TMedia"/> anchored directly to that parent.
        /// </summary>
        IEnumerable<ExtensionMediaInfo> GetExtensionMediaByParent<TMedia>(Guid parentGuid);

        /// <summary>
        /// The extension media of payload type <typeparamref name="TMedia"/> of that patient.
        /// </summary>
        IEnumerable<ExtensionMediaInfo> GetExtensionMediaByPatient<TMedia>(Guid patientGuid);

        /// <summary>
        /// All media of that patient.
        /// </summary>
        IEnumerable<MediaInfo> GetMediaByPatient(Guid patientGuid);

        /// <summary>
        /// The volume an extension medium is anchored to, or null.
        /// </summary>
        VolumeMediaInfo TryGetParentFor(Guid extensionMediaGuid);

        /// <summary>
        /// The volume with that id, or null.
        /// </summary>
        VolumeMediaInfo TryGetVolume(Guid volumeGuid);

        /// <summary>
        /// The header data of a volume, or null when it can't be read.
        /// </summary>
        VolumeHeaderInfo TryLoadHeaderData(VolumeMediaInfo volumeMediaInfo);
    }
}
