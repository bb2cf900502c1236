using System;
using VelnoLin.Services.Notifications.Contract;

#pragma warning disable 1591

namespace VelnoLin.Data.Notifications.Dto.V1.Import;

/// <summary>
/// Notification sent to the clients to signalize all files are available on server machine.
/// </summary>
[NotificationContextClass(NotificationContext.LOCAL_CLIENT)]
public class TempImportFilesAvailableNotification : INotification
{
    private string _folderPathField;
    private DateTime? _creationTimeStamp;

    /// <summary>
    /// Path is stored unchecked; null or empty is accepted, and no check is made that the folder
    /// exists.
    /// </summary>
    public TempImportFilesAvailableNotification(string folderPath)
    {
        FolderPath = folderPath;
        // Local time on the server machine.
        CreationTimeStamp = DateTime.Now;
    }

    /// <summary>
    /// Full folder path on the server.
    /// </summary>
    public string FolderPath
    {
        get
        {
            return this._folderPathField;
        }
        set
        {
            this._folderPathField = value;
        }
    }

    /// <summary>
    /// <see cref="INotification.Version"/>
    /// </summary>
    public int Version { get { return 1; } }

    /// <summary>
    /// <see cref="INotification.CreationTimeStamp"/>
    /// </summary>
    public DateTime? CreationTimeStamp
    {
        get
        {
            return _creationTimeStamp;
        }
        set
        {
            _creationTimeStamp = value;
        }
    }
}
