/*
 * Holds an editor view model and a mode-change callback supplied by the caller, and subscribes to
 * the editor's ModeChanged event when constructed.
 */
using System;

using VelnoLin.Presentation.Common;

using Evvovik.Exposure.Client.Viewsets.Enums;
using Evvovik.Exposure.Client.Viewsets.EventArgs;


namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
  internal sealed class LockedViewModel : ViewModelBase
  {
    #region Private Fields

    private readonly Action<Mode> _changeMode;

    private readonly EditorViewModel editorViewModel;

    #endregion

    #region Public Properties

    public EditorViewModel EditorViewModel
    {
      get
      {
        return this.editorViewModel;
      }
    }

    #endregion

    #region Constructors

    public LockedViewModel(EditorViewModel editorViewModel, Action<Mode> changeMode)
    {
      this.editorViewModel = editorViewModel;
      this._changeMode = changeMode;
      
      // The editor now references this instance through the handler, and a null editorViewModel
      // throws NullReferenceException here.
      this.EditorViewModel.ModeChanged += this.HandleModeChanged;
    }

    #endregion

    #region Private Events

    /// <summary>
    /// Runs on each ModeChanged event from the editor.
    /// </summary>
    private void HandleModeChanged(object sender, ModeChangedEventArgs e)
    {
    }

    #endregion
  }
}
