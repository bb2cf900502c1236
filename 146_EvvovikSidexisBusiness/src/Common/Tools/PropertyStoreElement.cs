/*
 * Holds one stored value together with its name and the Guid of the media frame it belongs to. The
 * name is fixed after construction, the Guid changes only through ChangeFrameReference, and the
 * value can be overwritten directly.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Tools;

internal class PropertyStoreElement
{
    #region Fields

    private Guid mediaFrameGuid;
    private string propertyName;
    private object propertyValue;

    #endregion

    #region Constructor

    public PropertyStoreElement(IMediaFrameModel frame, string propertyName, object propertyValue)
    {
        MediaFrameGuid = frame.Guid;
        PropertyName = propertyName;
        PropertyValue = propertyValue;
    }

    #endregion

    #region Properties

    public Guid MediaFrameGuid
    {
        get => mediaFrameGuid;
        private set => mediaFrameGuid = value;
    }

    public string PropertyName
    {
        get => propertyName;
        private set => propertyName = value;
    }

    public object PropertyValue
    {
        get => propertyValue;
        set => propertyValue = value;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copies only the frame's Guid, not the frame object, so later changes to that frame's Guid
    /// are not followed.
    /// </summary>
    public void ChangeFrameReference(IMediaFrameModel frame)
    {
        MediaFrameGuid = frame.Guid;
    }

    #endregion
}
