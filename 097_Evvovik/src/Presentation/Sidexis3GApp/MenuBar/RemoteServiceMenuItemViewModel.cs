using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar;

/// <summary>
/// The remote service menu item ViewModel
/// </summary>
public class RemoteServiceMenuItemViewModel : ViewModelBase
{
    #region Fields

    private string _menuText;
    private ICommand _startRemoteServiceCommand;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteServiceMenuItemViewModel" /> class.
    /// </summary>
    /// <param name="menuText">The menu text.</param>
    /// <param name="openRemoteServiceAction">The open remote service action.</param>
    public RemoteServiceMenuItemViewModel(string menuText, Action openRemoteServiceAction)
    {
        MenuText = menuText;
        // The action is handed straight to the command; this constructor does no null check, so a
        // null action is only noticed by whatever OwsUICommand does with it.
        StartRemoteServiceCommand = new OwsUICommand(openRemoteServiceAction);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the menu text.
    /// </summary>
    /// <value>
    /// The menu text.
    /// </value>
    public string MenuText
    {
        get => _menuText;
        // The setter is private and raises no change notification, so the menu text is fixed once
        // the constructor has run.
        private set
        {
            _menuText = value;
        }
    }

    /// <summary>
    /// Gets the start remote service command.
    /// </summary>
    /// <value>
    /// The start remote service command.
    /// </value>
    public ICommand StartRemoteServiceCommand
    {
        get => _startRemoteServiceCommand;
        // Assigned once in the constructor and never replaced, which is why bindings that read it
        // once stay correct.
        private set
        {
            _startRemoteServiceCommand = value;
        }
    }

    #endregion Properties
}
