using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Commands.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// This class represents a command by specifying a command name and a command icon.
    /// </summary>
    public class CommandViewModel : ViewModelBase
    {
        private readonly IOwsCommand _command;

        /// <summary>
        /// Creates an instance of type <see cref="CommandViewModel"/>
        /// <param name="command">the command (e.g. <see cref="SelectPatientCommand"/>, <see cref="SelectFolderCommand"/>)</param>
        /// </summary>
        public CommandViewModel(IOwsCommand command)
        {
            _command = command;
        }

        #region Properties

        /// <summary>
        /// Returns the command
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
        }

        /// <summary>
        /// Returns the <see cref="BitmapImage"/>
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                // A null command yields no image rather than throwing, so the tile can bind before
                // a command is set.
                if (_command == null) return null;
                var imageSource = new BitmapImage();
                imageSource.BeginInit();
                imageSource.UriSource = _command.ImageUri;
                imageSource.EndInit();
                // A frozen bitmap is read-only and can be used across threads; each get builds a
                // new instance, so callers never share one.
                if (imageSource.CanFreeze)
                    imageSource.Freeze();
                return imageSource;
            }
        }

        /// <summary>
        /// Returns the <see cref="ImageBrush"/>
        /// </summary>
        public Brush ImageBrush
        {
            get
            {
                if (_command == null) return null;
                // An explicit brush on the command wins; the icon URI is only the fallback.
                if (_command.ImageBrush != null) return _command.ImageBrush;
                var imageSource = new BitmapImage();
                imageSource.BeginInit();
                imageSource.UriSource = _command.ImageUri;
                imageSource.EndInit();
                if (imageSource.CanFreeze)
                    imageSource.Freeze();
                // The bitmap is frozen before wrapping, but the returned brush itself is left
                // unfrozen.
                return new ImageBrush(imageSource);
            }
        }

        #endregion Properties
    }
}
