/*
 * Holds the fixed data a tool entry exposes for binding: a key, a display name, an icon and a
 * command that runs the supplied action.
 */
using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Types;

namespace Evvovik.ToolsArea.Client
{
  public class ToolViewModel : NotifyPropertyChangedBase
  {
    private string _key;
    private readonly string _displayName;
    private readonly Uri _icon;
    private readonly ICommand _showToolCommand;

    /// <summary>
    /// Passes the literal "Unspecified" as key, so every entry built this way shares one key.
    /// </summary>
    [System.Obsolete("Use the constructor that accepts an unique key!")]
    public ToolViewModel(string displayName, Action showTool, Uri iconUri)
      : this("Unspecified", displayName, showTool, iconUri)
    {
    }

    public ToolViewModel(string key, string displayName, Action showTool, Uri iconUri)
    {
      Key = key;
      _displayName = displayName;
      _icon = iconUri;
      // The action is wrapped once; the readonly field keeps this command for the object's
      // lifetime.
      _showToolCommand = new OwsUICommand(showTool);
    }

    public string Key
    {
      get { return _key; }
      // Only the constructor assigns it, and no change notification is raised.
      private set { _key = value; }
    }
    public string DisplayName { get { return _displayName; } }
    public Uri Icon { get { return _icon; } }
    public ICommand ShowToolCommand { get { return _showToolCommand; } }
  }
}
