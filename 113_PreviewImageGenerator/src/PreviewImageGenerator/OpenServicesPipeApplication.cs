using System.Windows.Controls.Primitives;

namespace PreviewImageGenerator;

/// <summary>
/// Host of the open services pipe's applications; its region selects one of them.
/// </summary>
public class OpenServicesPipeApplication : Selector
{
}
