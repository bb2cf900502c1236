using VelnoLin.Shell.Layout;

namespace PreviewImageGenerator;

/// <summary>
/// Host of the open services connection management; its region is docked through the dock host adapter.
/// </summary>
public class ManageOpenServicesConnectionsConsole : OwsContentControl
{
}
