/*
 * Turns a command traybar item model into bindable values for its view: Command, Content and
 * tooltip data. Assigning a new Model instance copies its command and builds Content from its icon
 * or its content object, while assigning the same instance again does nothing. Command and Content
 * have private setters, so they change only through Model, and each goes through
 * CompareSetRaiseProperty.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;
using System.Windows;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
  /// <summary>
  /// Viewmodel for the <see cref="CommandTraybarItemView"/>
  /// </summary>
  public class CommandTraybarItemViewModel : ViewModelBase, ICommandTraybarItemViewModel
  {
    #region Fields ==========================================================

    private ICommandTraybarItemModel _model;
    private object _content;
    private System.Windows.Input.ICommand _command;

    #endregion

    #region Properties ======================================================

    /// <inheritdoc/>
    public ICommandTraybarItemModel Model
    {
      get
      {
        return _model;
      }
      set
      {
        // The new value must not be null: its Command, Icon and Content are read directly right
        // after it is stored.
        if (!ReferenceEquals(_model, value))
        {
          _model = value;
          Command = _model.Command;
          // The icon is handled first; if the model also has Content and the second call reaches
          // SelectContent, that object replaces the image as Content.
          _model.Icon.InvokeOnInstanceIfNotNull<System.Windows.Media.Imaging.BitmapSource, object>(CreateImage);
          _model.Content.InvokeOnInstanceIfNotNull<object, object>(SelectContent);
        }
      }
    }

    /// <inheritdoc/>
    public string TooltipText
    {
      get
      {
        // Reads straight from the model, so this throws if Model has never been set.
        return _model.TooltipText;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has ToolTip text.
    /// </summary>
    public bool IsTooltipEnabled
    {
      get
      {
        return TooltipText.IsNotNullOrEmpty();
      }
    }

    /// <inheritdoc/>
    public System.Windows.Input.ICommand Command
    {
      get
      {
        return _command;
      }
      private set
      {
        CompareSetRaiseProperty(ref _command, value, () => Command);
      }
    }

    /// <inheritdoc/>
    public object Content
    {
      get
      {
        return _content;
      }
      private set
      {
        CompareSetRaiseProperty(ref _content, value, () => Content);
      }
    }

    #endregion

    #region Methods =========================================================

    private object CreateImage(System.Windows.Media.Imaging.BitmapSource image)
    {
      var imageControl = new System.Windows.Controls.Image();
      imageControl.Source = image;
      // Uniform keeps the icon's aspect ratio while scaling it to fit the available space.
      imageControl.Stretch = System.Windows.Media.Stretch.Uniform;
      Content = imageControl;

      return imageControl;
    }

    private object SelectContent(object content)
    {
      var localContent = content;
      Content = localContent;

      return localContent;
    }

    #endregion
  }
}
