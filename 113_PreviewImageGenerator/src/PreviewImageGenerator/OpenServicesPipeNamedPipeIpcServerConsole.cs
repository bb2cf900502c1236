using System.Windows.Controls;

namespace PreviewImageGenerator;

/// <summary>
/// Host of the open services pipe's server console; its region lists the console items.
/// </summary>
public class OpenServicesPipeNamedPipeIpcServerConsole : ItemsControl
{
}
