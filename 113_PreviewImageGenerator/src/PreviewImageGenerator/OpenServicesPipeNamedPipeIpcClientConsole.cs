using System.Windows.Controls;

namespace PreviewImageGenerator;

/// <summary>
/// Host of the open services pipe's client console; its region shows one content.
/// </summary>
public class OpenServicesPipeNamedPipeIpcClientConsole : ContentControl
{
}
