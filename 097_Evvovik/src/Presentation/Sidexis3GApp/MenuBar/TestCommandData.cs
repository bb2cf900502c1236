using System.Collections.ObjectModel;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar;

/// <summary>
/// Class TestCommandData.
/// </summary>
public class TestCommandData
{
    #region Properties

    /// <summary>
    /// Gets or sets the commands.
    /// </summary>
    /// <value>The commands.</value>
    public ObservableCollection<object> Commands { get; set; }

    #endregion Properties
}
