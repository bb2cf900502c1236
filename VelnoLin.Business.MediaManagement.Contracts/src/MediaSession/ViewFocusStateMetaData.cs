using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The external metadata kind under which the view focus state (see <see cref="ViewFocusState"/>)
    /// of a finding is stored in the "OWS.Internal.Diagnosis" namespace; used as the metadata type
    /// when that metadata is looked up or removed.
    /// </summary>
    [Serializable]
    public sealed class ViewFocusStateMetaData
    {
    }
}
