/*
 * Holds the window indicator model as a bindable property for the view, which takes this object as
 * its DataContext through its ViewModel setter.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;
using VelnoLin.Presentation.Common;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    /// <summary>
    /// Viewmodel for a <see cref="WindowIndicatorView" />.
    /// </summary>
    public class WindowIndicatorViewModel : ViewModelBase, IWindowIndicatorViewModel
    {
      #region Private Fields

      /// <summary>
      /// Stays null until Model is assigned, and only the Model setter writes it.
      /// </summary>
      private IWindowIndicatorModel _model;
      #endregion Private Fields

      // ------------------------------------------------------------------------
      #region Constructor
      
      public WindowIndicatorViewModel()
      {
      }
      #endregion Constructor

      // ------------------------------------------------------------------------
      #region Implementation of IWindowIndicatorViewModel

      public IWindowIndicatorModel Model
      {
        get
        {
          return _model;
        }

        set
        {
          // The field is passed by reference so the helper can assign it, and the lambda names
          // Model as the property being set.
          CompareSetRaiseProperty(
            ref _model,
            value,
            () => Model);
        }
      }
      #endregion Implementatio of IWindowIndicatorViewModel
    }
}
