/*
 * Keeps a balloon indicator's open state and its model for the view bound to it. A new instance
 * starts open, and CloseIndicatorCommand only sets IsOpen to false; nothing in this class sets it
 * back to true. Both properties store their values through CompareSetRaiseProperty, which takes
 * the backing field by reference plus an expression naming the property.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
  /// <summary>
  /// Viewmodel for the <see cref="BalloonIndicatorView"/>
  /// </summary>
  public class BalloonIndicatorViewModel : ViewModelBase, IBalloonIndicatorViewModel
  {
    #region Fields ==========================================================

    private IBalloonIndicatorModel _model;
    private bool _isOpen;

    #endregion

    #region Constructor =====================================================

    /// <summary>
    /// Ctor.
    /// </summary>
    public BalloonIndicatorViewModel()
    {
      // Set through the property rather than the field, so the initial value takes the same path
      // as every later change.
      IsOpen = true;
      CloseIndicatorCommand = new OwsUICommand(HandleCloseIndicator);
    }

    #endregion

    #region Properties ======================================================

    /// <inheritdoc/>
    public IOwsUICommand CloseIndicatorCommand { get; private set; }

    /// <inheritdoc/>
    public bool IsOpen
    {
      get
      {
        return _isOpen;
      }
      set
      {
        CompareSetRaiseProperty(ref _isOpen, value, () => IsOpen);
      }
    }

    /// <inheritdoc/>
    public IBalloonIndicatorModel Model
    {
      get
      {
        return _model;
      }
      set
      {
        CompareSetRaiseProperty(ref _model, value, () => Model);
      }
    }

    #endregion

    #region Methods =========================================================

    /// <summary>
    /// The command parameter is ignored, so any invocation of the command closes the indicator.
    /// </summary>
    private void HandleCloseIndicator(object parameter)
    {
      IsOpen = false;
    }

    #endregion
  }
}
